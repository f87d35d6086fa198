/*
 * Acts both as the service host and as its own installer. With no arguments, it hands a
 * ConfiguratorService to the service control manager. With "-install" or "-uninstall", it installs
 * and starts, or stops and uninstalls, the service described by the assembly's installers. Each
 * helper first checks IsInstalled, which probes the service by name, so installing twice or
 * removing an absent service just returns. A failed install is rolled back. Install, uninstall and
 * start failures are logged and rethrown, while stop failures are only rethrown.
 */
using log4net;
using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Reflection;

namespace NorriTor
{
    static class Program
    {
        static ILog log;

        /// <summary>
        /// Argument can either be '-install' or '-uninstall'
        /// </summary>
        static void Main(string[] args)
        {
            // Loads log4net settings from the application's config file, which must happen before
            // any logger writes output.
            log4net.Config.XmlConfigurator.Configure();
            log = LogManager.GetLogger(typeof(Program));

            // ServiceBase.Run blocks until the service stops. More than one argument matches no
            // branch, and the program simply exits.
            if (args.Length == 0)
            {
                ServiceBase[] serviceToRun = new ServiceBase[] {
                    new ConfiguratorService()
                };
                ServiceBase.Run(serviceToRun);
            }
            else if (args.Length == 1)
            {
                switch (args[0])
                {
                    // The service must exist before it can be started, and it must be stopped
                    // before it is removed.
                    case "-install":
                        InstallService();
                        StartService();
                        break;
                    case "-uninstall":
                        StopService();
                        UninstallService();
                        break;
                    default:
                        throw new ArgumentException("Unknown argument: " + args[0]);
                }
            }
        }

        /// <summary>
        /// Reading Status forces ServiceController to query the service. Any exception, such as the
        /// one raised when no service has this name, is read as not installed.
        /// </summary>
        static bool IsInstalled()
        {
            using (ServiceController controller =
                new ServiceController(Rebranding.ServiceName))
            {
                try
                {
                    var c = controller.Status;
                }
                catch
                {
                    return false;
                }

                return true;
            }
        }

        static bool IsRunning()
        {
            using (ServiceController controller =
                new ServiceController(Rebranding.ServiceName))
            {
                // Checked first because reading Status on an absent service would throw.
                if (!IsInstalled()) return false;

                return (controller.Status == ServiceControllerStatus.Running);
            }
        }

        static AssemblyInstaller GetInstaller()
        {
            // Loads the installers marked with RunInstaller in this assembly, here
            // ProjectInstaller. The null argument passes them no command-line options.
            AssemblyInstaller installer = new AssemblyInstaller(
                typeof(ConfiguratorService).Assembly, null)
            { UseNewContext = true };
            return installer;
        }

        private static void InstallService()
        {
            if (IsInstalled()) return;

            try
            {
                var installer = GetInstaller();
                using (installer)
                {
                    // One state dictionary is shared by Install, Commit and Rollback, so each
                    // phase sees what the earlier ones recorded.
                    IDictionary state = new Hashtable();
                    try
                    {
                        installer.Install(state);
                        installer.Commit(state);
                    }
                    catch
                    {
                        // Rollback errors are swallowed so that the original install exception is
                        // the one rethrown.
                        try
                        {
                            installer.Rollback(state);
                        }
                        catch { }
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Unknown exception installling service " + Rebranding.ServiceName + ": ", ex);
                throw;
            }
        }

        private static void UninstallService()
        {
            if (!IsInstalled()) return;
            try
            {
                AssemblyInstaller installer = GetInstaller();
                using (installer)
                {
                    IDictionary state = new Hashtable();
                    try
                    {
                        installer.Uninstall(state);
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Unknown exception uninstallling service " + Rebranding.ServiceName + ": ", ex);
                throw;
            }
        }

        private static void StartService()
        {
            if (!IsInstalled()) return;

            using (ServiceController controller =
                new ServiceController(Rebranding.ServiceName))
            {
                try
                {
                    // Start throws on a service that is already running, so it is called only from
                    // another state. WaitForStatus throws a timeout exception if Running is not
                    // reached within 10 seconds.
                    if (controller.Status != ServiceControllerStatus.Running)
                    {
                        controller.Start();
                        controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Unknown exception starting service " + Rebranding.ServiceName + ": ", ex);
                    throw;
                }
            }
        }

        private static void StopService()
        {
            if (!IsInstalled()) return;

            using (ServiceController controller =
                new System.ServiceProcess.ServiceController(Rebranding.ServiceName))
            {
                try
                {
                    // Stop is skipped when the service is already stopped. The 10-second wait
                    // throws on timeout, which leaves UninstallService uncalled.
                    if (controller.Status != ServiceControllerStatus.Stopped)
                    {
                        controller.Stop();
                        controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                    }
                }
                catch
                {
                    throw;
                }
            }

        }
    }
}
