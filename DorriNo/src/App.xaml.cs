/*
 * Starts the standalone desktop application. It refuses to run a second copy and shows a splash
 * image. It then loads settings and culture, builds the Autofac container, starts the self-hosted
 * backend on the service port and the frontend HTTP server on the web port, and finally
 * initialises CefSharp and opens the main window. The steps run in a fixed order because later
 * ones resolve services from RootContainer or read AppSettings values loaded earlier; a failed
 * backend or frontend start calls Shutdown and returns. The splash stays up until CloseSplash is
 * called.
 */
using log4net;
using log4net.Util;
using System;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using DorriNo.Common.Autofac;
using DorriNo.Common.Logging;
using ConfigurationService.Client;
using CefSharp;
using CefSharp.Wpf;
using DorriNo.StandaloneApp.Backend;
using DorriNo.StandaloneApp.Backend.Initialisation;
using DorriNo.StandaloneApp.Backend.Initialisation.Database;
using DorriNo.StandaloneApp.Frontend;
using DorriNo.StandaloneApp.Properties;
using EventService.Client;
using Microsoft.Owin.Hosting;
using DorriNo.Common.Utils;
using Microsoft.Practices.ServiceLocation;
using WebAppGatewayApi.Services;
using Autofac.Extras.CommonServiceLocator;

namespace DorriNo.StandaloneApp
{
    public partial class App : Application
    {
        /// <summary>
        /// Created in OnStartup and disposed in OnExit; stays null if startup stops before the
        /// server is resolved.
        /// </summary>
        private HttpServer frontendServer = null;
        /// <summary>
        /// Shown only when no debugger is attached; CloseSplash sets it to null so later calls do
        /// nothing.
        /// </summary>
        private SplashScreen splash = null;

        /// <summary>
        /// Built once by SetupAutofac; the startup steps after it, SetCustomLogo and DialogHelper
        /// resolve their services from this container.
        /// </summary>
        public IContainer RootContainer { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Another process with the same name means an instance is already running: its main
            // window is brought to the front and this one exits before anything else is
            // initialised.
            var existingProcess = GetExistingProcess();
            if (existingProcess != null)
            {
                NativeMethods.SetForegroundWindow(existingProcess.MainWindowHandle);
                Shutdown();
                return;
            }

            splash = new SplashScreen("Frontend/Images/DorriNoLogo.png");
            if (!Debugger.IsAttached)
            {
                // autoClose is false, so the splash stays until CloseSplash closes it; topMost is
                // false, so other windows can cover it.
                splash.Show(false, false);
            }

            // Logging comes first so the steps below can log; LoadSettings must come before the
            // culture and port reads, which would otherwise see null and zero.
            InitialiseLogging();
            AppSettings.LoadSettings();

            SetApplicationCulture();

            // The container must exist before SetServerId, HandleArguments, StartBackend and
            // InitialiseEvents, which all resolve from RootContainer.
            SetupAutofac();

            SetServerId();

            HandleArguments(e);

            if (!StartBackend(out var backendStartup))
            {
                Shutdown();
                return;
            }

            InitialiseEvents();

            // The HttpServer listens on WebPort, which is 7073 unless configured otherwise; a
            // false return from Start ends the application.
            frontendServer = RootContainer.Resolve<HttpServer>();
            if (!frontendServer.Start(AppSettings.WebPort))
            {
                Shutdown();
                return;
            }

            // CefSharp is initialised here, before the main window set through StartupUri is
            // created. IgnoreCertificateErrors makes the embedded browser accept pages whose
            // certificates fail validation.
            var settings = new CefSettings();
            settings.SetOffScreenRenderingBestPerformanceArgs();
            settings.IgnoreCertificateErrors = true;
            Cef.Initialize(settings);

            // Execution reaches this point, and the main window opens, only if every step above
            // succeeded.
            StartupUri = new Uri("Frontend/MainWindow.xaml", UriKind.Relative);
        }

        private void InitialiseEvents()
        {
            var eventClient = RootContainer.Resolve<IEventClient>();
            // Hands the AppProperties singleton and the resolved event client to EventConfig; this
            // runs only after the backend has started.
            EventConfig.Configure(AppProperties.Instance, eventClient);
        }

        private static void InitialiseLogging()
        {
            // These global context properties are set before LogConfig.Configure, so they are
            // already present when logging is configured.
            GlobalContext.Properties["ProductName"] = AppSettings.ProductName;
            GlobalContext.Properties["AssemblyName"] = AppSettings.AssemblyName;
            LogConfig.Configure();

            var log = log4net.LogManager.GetLogger(typeof(App));
            var fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            log.Info($"Application started - version: {fileVersion.ProductVersion} .NET version: {Environment.Version}, OS: {Environment.OSVersion}");

            // The handler is attached to the current Application's dispatcher, so only exceptions
            // raised on the UI thread reach it.
            Current.DispatcherUnhandledException += CurrentOnDispatcherUnhandledException;
        }

        /// <summary>
        /// Handled is left false, so after logging WPF still treats the exception as unhandled.
        /// </summary>
        private static void CurrentOnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Logs under the type whose method threw, falling back to App when the exception or
            // its target site is null.
            var log = log4net.LogManager.GetLogger(e.Exception?.TargetSite?.DeclaringType ?? typeof(App));
            log.Error($"Unhandled Dispatcher Exception: {e.Exception}");
        }

        private static void SetApplicationCulture()
        {
            var log = log4net.LogManager.GetLogger(typeof(App));
            var lang = AppSettings.Language;
            // A null, empty or blank Language keeps the thread's existing culture.
            if (string.IsNullOrWhiteSpace(lang))
            {
                log.Info("No language set, using default");
                return;
            }

            try
            {
                log.Info("Setting language " + lang);
                // Only the current thread, the UI thread running OnStartup, gets the culture. An
                // unknown name such as "xx-YY" throws CultureNotFoundException, which is logged
                // and rethrown, so startup stops.
                var cult = System.Globalization.CultureInfo.GetCultureInfo(AppSettings.Language);
                System.Threading.Thread.CurrentThread.CurrentCulture = cult;
                System.Threading.Thread.CurrentThread.CurrentUICulture = cult;
            }
            catch (System.Globalization.CultureNotFoundException)
            {
                log.Error("Could not set language. Unknown culture.");
                throw;
            }
        }

        private void SetServerId()
        {
            // The ServerId default comes from the database id reported by ServerIdService;
            // ServerName combines the product name and the machine name through the XonY resource
            // format.
            AppPropertiesBase.ServerId.Default = RootContainer.Resolve<ServerIdService>().DatabaseId;
            AppPropertiesBase.ServerName.Default = string.Format(DorriNo.StandaloneApp.Properties.Resources.XonY, AppSettings.ProductName, Environment.MachineName);
        }

        private void HandleArguments(StartupEventArgs e)
        {
            // Only the first command-line argument is used, and it replaces WebRoot; with no
            // arguments the setting is left as it is.
            var arg = e.Args.FirstOrDefault();

            if (arg != null)
            {
                RootContainer.Resolve<ISettings>().WebRoot = arg;
            }

        }

        private void SetupAutofac()
        {
            var builder = new ContainerBuilder();

            // Registration goes through the attributed-types extension and covers only the
            // executing assembly.
            builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly() }, true);

            RootContainer = builder.Build();

            // WebAppGatewayApi need a root dependency service locator
            var csl = new AutofacServiceLocator(RootContainer);
            // The lambda returns the same locator each time, so ServiceLocator.Current resolves
            // from RootContainer for as long as this provider is set.
            Microsoft.Practices.ServiceLocation.ServiceLocator.SetLocatorProvider(() => csl);
        }

        private Process GetExistingProcess()
        {
            var current = Process.GetCurrentProcess();
            // Matching is by exact, case-sensitive process name and excludes the current process
            // id; the first match is returned, or null if there is none.
            return Process.GetProcesses()
                .Where(process => process.Id != current.Id)
                .Where(process => process.ProcessName.Equals(current.ProcessName, StringComparison.Ordinal))
                .FirstOrDefault();
        }

        /// <summary>
        /// Tries each DatabaseAttachments value in declaration order, setting it on the resolved
        /// Configuration and starting the backend. Migration and SQL errors are logged and the loop
        /// moves on to the next mode. Port, connection and backup errors show a message box and
        /// return false at once. The method returns true on the first successful start.
        /// </summary>
        private bool StartBackend(out Configuration backendStartup)
        {
            var log = log4net.LogManager.GetLogger(typeof(App));

            backendStartup = RootContainer.Resolve<Configuration>();
            var startOptions = new StartOptions($"https://*:{AppSettings.ServicePort}");
            var attachedDatabases = Enum.GetValues(typeof(DatabaseAttachments))
                .Cast<DatabaseAttachments>().ToArray();
            
            for (var i = 0; i < attachedDatabases.Length; i++)
            {
                backendStartup.DatabaseAttachment = attachedDatabases[i];
                try
                {
                    StartBackend(backendStartup, startOptions);
                    return true;
                }
                catch (AutomaticMigrationsDisabledException e)
                {
                    log.Error($"Could not migrate db - the database is out of date ", e);
                    // The for statement increments i again after this, so one mode is skipped and
                    // the loop jumps two values ahead.
                    if (backendStartup.DatabaseAttachment == DatabaseAttachments.DetachAndAttach)
                    {
                        // do not attempt to use a dropped db
                        i++;
                    }
                }
                catch (SqlException e)
                {
                    var str = AppSettings.DatabaseName;

                    // The match ignores case because the message is lowered and DatabaseName is
                    // already lower case; with dorrino.local it looks for dorrino.local.mdf or
                    // dorrino.local_log.ldf.
                    if (e.Message.ToLower().Contains($"{str}.mdf") || e.Message.ToLower().Contains($"{str}_log.ldf"))
                    {
                        log.Error($"Could not create database - DB file already exists ", e);
                        try
                        {
                            // The path is taken as the text between the first two single quotes in
                            // the message. The file is renamed with a timestamp suffix, with
                            // colons replaced because Windows file names cannot contain them. Any
                            // error during the rename is ignored and the loop continues.
                            var dbName = e.Message.Split('\'')[1];
                            var from = dbName;
                            var to = dbName + "_" + DateTimeFormatter.FormatDateTime(DateTime.Now).Replace(":", "_");

                            File.Move(from, to);
                        }
                        catch
                        {
                            // Fail gracefully
                        }
                    }
                    else
                    {
                        // Other SQL errors are only logged, and the loop tries the next mode.
                        log.Error("Could not migrate db - the database seems to be corrupt ", e);
                    }
                   
                }
                catch (TargetInvocationException e)
                {
                    // A TargetInvocationException is reported as another application using
                    // ServicePort, and no further modes are tried.
                    log.Error($"Could not start DorriNo ", e);
                    MessageBox.Show(
                        string.Format(DorriNo.StandaloneApp.Properties.Resources.Check_that_no_other_application_is_listening_on_X, AppSettings.ServicePort),
                        string.Format(DorriNo.StandaloneApp.Properties.Resources.Could_not_start_X, AppSettings.ProductName),
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return false;
                }
                catch (OpenConnectionException e)
                {
                    log.Error($"Could not start DorriNo ", e);
                    MessageBox.Show(
                        DorriNo.StandaloneApp.Properties.Resources.Check_that_SQL_Server_is_available,
                        string.Format(DorriNo.StandaloneApp.Properties.Resources.Could_not_start_X, AppSettings.ProductName),
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return false;
                }
                catch (BackupDatabaseException e)
                {
                    log.Error($"Could not start DorriNo ", e);
                    MessageBox.Show(
                        string.Format(DorriNo.StandaloneApp.Properties.Resources.Please_manually_copy_the_file_X_to_Y_and_try_again, e.SourcePath, e.DestinationPath),
                        string.Format(DorriNo.StandaloneApp.Properties.Resources.Could_not_start_X, AppSettings.ProductName),
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return false;
                }
                catch (ProcessDatabaseBackupException e)
                {
                    log.Error($"Could not start DorriNo ", e);
                    // The first line names the version and the attempt count. The second picks its
                    // text by whether FailedAttempts is below MaxAttempts: 1 of 3 picks the
                    // try-again text, while 3 of 3 picks the plain restart text.
                    MessageBox.Show(
                        string.Format(DorriNo.StandaloneApp.Properties.Resources.Intermittent_problem_upgrading_the_X_database_from_an_earlier_version_Y_attempt_Z_of_N, AppSettings.ProductName, e.Version, e.FailedAttempts, e.MaxAttempts) + Environment.NewLine +
                        string.Format(e.FailedAttempts < e.MaxAttempts ? DorriNo.StandaloneApp.Properties.Resources.Please_restart_X_to_try_again : DorriNo.StandaloneApp.Properties.Resources.Please_restart_X , AppSettings.ProductName),
                        string.Format(DorriNo.StandaloneApp.Properties.Resources.Could_not_start_X, AppSettings.ProductName),
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return false;
                }
            }

            // Reached when every mode failed with a logged migration or SQL error.
            return false;
        }

        private static void StartBackend(Configuration backendStartup, StartOptions startOptions)
        {
            // For DropAndRecreate the user gets a modal warning before the backend starts in that
            // mode.
            if (backendStartup.DatabaseAttachment == DatabaseAttachments.DropAndRecreate)
            {
                MessageBox.Show(
                    string.Format(DorriNo.StandaloneApp.Properties.Resources.A_new_X_database_will_be_created, AppSettings.ProductName) + " " +
                    string.Format(DorriNo.StandaloneApp.Properties.Resources.Please_contact_X_if_you_need_to_restore_your_data, AppSettings.ContactName) + " " +
                    DorriNo.StandaloneApp.Properties.Resources.We_are_sorry_for_any_inconveniences,
                    AppSettings.ProductName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            // Configuration.Configure runs as the OWIN startup; exceptions thrown here propagate
            // to the catch blocks of the caller's loop.
            WebApp.Start(startOptions, backendStartup.Configure);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Null-conditional because startup may have stopped before the server was created.
            frontendServer?.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// The window fades out over one second, and the fade runs later on the dispatcher.
        /// </summary>
        public void CloseSplash()
        {
            if (splash != null)
            {
                var localSplash = splash;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The field `splash` is set to null right after BeginInvoke, so the
                    // callback must use the local reference to close the window.
                    localSplash.Close(TimeSpan.FromSeconds(1));
                }));
                splash = null;
            }
        }

        private void SetCustomLogo(string resourceFile)
        {
            // The AutofacWebRequest tag lets per-request registrations resolve outside a web
            // request, and disposing the scope releases them.
            using (var scope = RootContainer.BeginLifetimeScope("AutofacWebRequest"))
            {
                var logoService = scope.Resolve<ICustomLogoService>();
                var resourceService = scope.Resolve<IResourceService>();

                var stream = resourceService.GetResourceStream(resourceFile);
                // The buffer is sized from stream.Length and filled by a single Read call before
                // being handed to the logo service.
                var data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);

                logoService.SetCustomLogo(data);
            }
        }
    }
}
