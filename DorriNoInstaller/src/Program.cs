/*
 * Runs the installer: configures log4net, opens DorrinoInstallation.xml beside the executable
 * under an exclusive lock held for the whole run, and applies the command line on top of the
 * settings stored there. Every run first tears down what the previous settings created: the SSL
 * binding, the embedded certificates, the firewall rule and the URL reservation. Uninstall then
 * resets the record. Install writes the new settings, clears leftovers, then sets up the
 * reservation, firewall rule, certificate bindings, config files, optional admin hash and database
 * steps, stopping at the first failure. The result becomes the process exit code.
 */
using System;
using System.Linq;
using log4net;
using log4net.Config;
using System.Reflection;
using Microsoft.Win32;
using System.IO;

namespace DorriNoInstaller
{
    /// <summary>
    /// Welcome to DorriNo Installer
    /// Simple console application to setup the service
    /// </summary>
    static class Program
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// These are flags so that uninstall can report several failures at once; SslCert and
        /// UrlAcl failing together gives 10. Install returns a single value.
        /// </summary>
        [Flags]
        private enum EErrorCodes
        {
            Success = 0,                    // 0
            FirewallRule = 1,               // 1
            UrlAcl = 2,                     // 2
            InvalidArgs = 4,                // 4
            SslCert = 8,                    // 8
            X509CertificateError = 16,      // 16
            UnknownException = 32,          // 32
            UpdateError = 64                // 64
        }

        static int Main(string[] args)
        {
            try
            {
                // Set before XmlConfigurator.Configure so the log4net configuration can read them
                // as properties.
                GlobalContext.Properties["ProductName"] = "Jalmetix DorriNo Pharma";
                // "DorriNo" contains no whitespace, so this always yields "DorriNoInstaller".
                GlobalContext.Properties["DorriNoInstallerLogFileName"] = "DorriNo".Any(char.IsWhiteSpace) ? "DorriNo Installer" : "DorriNoInstaller";
                XmlConfigurator.Configure();

                // The file is opened with FileShare.None, so a second installer running at the
                // same time fails here with an IOException and exits with UnknownException (32).
                using (var readerWriter = new LockedTextFileReaderWriter(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                    "DorrinoInstallation.xml")))
                {
                    int? oldServicePort = null;
                    int? oldWebPort = null;
                    string oldLanguage = null;
                    string oldFirewallRuleName = null;
                    // The return value is ignored: an unreadable or empty record leaves all four
                    // null, and the defaults apply below.
                    InstallationDataHandler.TryParseInstallationData(readerWriter.Contents, ref oldServicePort, ref oldWebPort, ref oldLanguage, ref oldFirewallRuleName);

                    // Returning inside the using block keeps the file locked until installation
                    // has finished.
                    return InstallWithCommandLineArgs(readerWriter, args, oldServicePort, oldWebPort, oldLanguage, oldFirewallRuleName);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Jalmetix DorriNo Pharma Installer caught an unknown exception: ", ex);
                return (int)EErrorCodes.UnknownException;
            }
        }

        private static int InstallWithCommandLineArgs(LockedTextFileReaderWriter installationData, string[] args, int? oldServicePort,
            int? oldWebPort, string oldLanguage, string oldFirewallRuleName)
        {
            bool uninstall = false;
            // Precedence is command line, then stored value, then default: a stored 9000 without
            // /p gives 9000, and /p=9100 gives 9100.
            int servicePort = oldServicePort ?? CommandLineParser.DefaultServicePort;
            int webPort = oldWebPort ?? CommandLineParser.DefaultWebPort;
            string language = oldLanguage ?? CommandLineParser.DefaultLanguage;
            bool showHelp = false;
            string firewallRuleName = oldFirewallRuleName ?? "Jalmetix DorriNo Pharma";
            // Not kept in the record, so the registry value is written only on runs that pass /h.
            string adminPasswordHash = null;
            try
            {
                CommandLineParser.Parse(args, ref uninstall, ref servicePort, ref webPort, ref language, ref showHelp,
                    ref firewallRuleName, ref adminPasswordHash);
            }
            catch (ArgumentException ex)
            {
                Log.Error("Jalmetix DorriNo Pharma Installer: " + ex.Message + ". DorriNoInstaller.exe /? for help");
                // Only ArgumentException maps to 4; a FormatException from a bad port reaches
                // Main's catch and gives 32.
                return (int)EErrorCodes.InvalidArgs;
            }
            if (showHelp)
            {
                ShowHelp();
                // Also reached when neither or both of /i and /u were given.
                return 0;
            }

            // Always clean up wrt the old settings
            oldServicePort = oldServicePort ?? servicePort;
            oldFirewallRuleName = oldFirewallRuleName ?? firewallRuleName;
            // With no record, the old values equal the new ones, so the first install tears down
            // the port and rule it is about to create.
            return CleanInstall(servicePort, oldServicePort.Value, firewallRuleName, adminPasswordHash, oldFirewallRuleName, webPort,
                language, installationData, uninstall);
        }

        private static int CleanInstall(int servicePort, int oldServicePort,
            string firewallRuleName, string adminPasswordHash, string oldFirewallRuleName, int webPort, string language,
            LockedTextFileReaderWriter installationData, bool uninstall)
        {
            // Teardown runs for install too. Uninstall is passed as showErrors, and in install
            // mode the collected error bits are ignored.
            TryUninstall(oldFirewallRuleName, oldServicePort, out EErrorCodes outError, uninstall);

            if (uninstall)
            {
                // On partial failure the old record is kept, so the next run retries teardown with
                // the same old values. An empty file is reset to the empty root either way.
                if (string.IsNullOrWhiteSpace(installationData.Contents) || outError == EErrorCodes.Success)
                {
                    installationData.Contents = InstallationDataHandler.DefaultInstallation;
                }

                return (int)outError;
            }

            // Written before any install step, so a failed install still leaves the new values for
            // the next run's teardown.
            installationData.Contents = InstallationDataHandler.GenerateInstallationData(servicePort, webPort, language, firewallRuleName);

            CleanupBeforeInstall(servicePort, oldServicePort, firewallRuleName, oldFirewallRuleName);

            return Install(firewallRuleName, servicePort, webPort, language, adminPasswordHash);
        }

        /// <summary>
        /// TryUninstall has already removed what the old port and name created; this removes
        /// leftovers under the new port and name.
        /// </summary>
        private static void CleanupBeforeInstall(int port, int oldPort, string firewallRuleName, string oldFirewallRuleName)
        {
            if (port != oldPort)
            {
                // Previous installation may have been successful in creating url acl/ssl cert but not confitured the firewall 
                // rule due to name change. Not to hit limit of allowed rules/certificates per thumbprint (11) cleanup now.
                TryDeleteSslCert(port);
            }

            if (firewallRuleName != oldFirewallRuleName)
            {
                // Even though installation may be interrupted, we still shall clean subsequent runs with new name since user
                // has chosen. Firewall limitation is 200 rules/application. Ssl does not depend of rule name and will be overwritten by a new install.
                TryDeleteFirewallRule(firewallRuleName);
            }

            if (port != oldPort)
            {
                TryDeleteUrlAcl(port);
            }
        }

        /// <summary>
        /// Like the other two TryDelete helpers, this logs any exception and returns false, and
        /// CleanupBeforeInstall ignores the result.
        /// </summary>
        private static bool TryDeleteSslCert(int port)
        {
            try
            {
                var cmd = new Netsh.DeleteSslCert(port);
                return cmd.CheckReturnCode(false);
            }
            catch (Exception ex)
            {
                Log.Error("Jalmetix DorriNo Pharma Installer caught an unknown exception when deleting ssl cert: ", ex);
                return false;
            }
        }

        private static bool TryDeleteUrlAcl(int port)
        {
            try
            {
                var cmd = new Netsh.DeleteUrlAcl(port);
                return cmd.CheckReturnCode(false);
            }
            catch (Exception ex)
            {
                Log.Error("Jalmetix DorriNo Pharma Installer caught an unknown exception when deleting url acl: ", ex);
                return false;
            }
        }

        private static bool TryDeleteFirewallRule(string firewallRuleName)
        {
            try
            {
                var cmd = new Netsh.DeleteFirewallRule(firewallRuleName);
                return cmd.CheckReturnCode(false);
            }
            catch (Exception ex)
            {
                Log.Error("Jalmetix DorriNo Pharma Installer caught an unknown exception when deleting firewall rule: ", ex);
                return false;
            }
        }

        /// <summary>
        /// Steps run in order, and the first failure returns its single code, leaving earlier steps
        /// in place for the next run's teardown.
        /// </summary>
        private static int Install(string firewallRuleName, int servicePort, int webPort, string language, string adminPasswordHash)
        {
            var urlAcl = new Netsh.AddUrlAcl(servicePort);
            if (!urlAcl.CheckReturnCode(true))
            {
                return (int)EErrorCodes.UrlAcl;
            }

            var firewallRule = new Netsh.AddFirewallRule(firewallRuleName, servicePort);
            if (!firewallRule.CheckReturnCode(true))
            {
                return (int)EErrorCodes.FirewallRule;
            }

            try
            {
                // Only newly added certificates are yielded, so a certificate already present gets
                // no new binding here. Errors while loading or adding certificates reach the outer
                // catch (16), and errors while binding reach the inner one (8). Returning inside
                // the loop disposes the enumerator, which closes the store.
                foreach (string thumbprint in CertificateInstaller.InstallCertificates())
                {
                    try
                    {
                        Netsh.AddSslCert sslCert = new Netsh.AddSslCert(thumbprint, servicePort);

                        if (!sslCert.CheckReturnCode(true))
                        {
                            return (int)EErrorCodes.SslCert;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Jalmetix DorriNo Pharma Installer caught an unknown exception when adding ssl cert: ", ex);
                        return (int)EErrorCodes.SslCert;
                    }
                }
            }
            catch(Exception ex)
            {
                Log.Error("Jalmetix DorriNo Pharma Installer caught an unknown exception when installing certificate(s): ", ex);
                return (int)EErrorCodes.X509CertificateError;
            }

            try
            {
                // Runs only after every yielded certificate was bound.
                ConfigWriter.Reconfigure(servicePort, webPort, language);
            }
            catch (Exception ex)
            {
                Log.Error("Jalmetix DorriNo Pharma Installer caught an unknown exception when updating configuration files: ", ex);
                return (int)EErrorCodes.UpdateError;
            }

            if (adminPasswordHash != null)
            {
                // The 64-bit registry view is forced regardless of process bitness, and
                // CreateSubKey opens the key or creates it, writable.
                using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey adminKey = localKey.CreateSubKey(@"Software\Jalmetix AB\Jalmetix DorriNo Pharma\Users\Admin", true))
                {
                    adminKey.SetValue("PasswordHash", adminPasswordHash);
                }
            }

            //step 1: caller of this file is admin. add to sql sysadmin
            string path = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory is the installer's folder, so the script is looked up there.
            // ExecuteCommand swallows failures, so this and the next two steps never change the
            // result.
            DorriNoDatabaseInitializer.ExecuteCommand("AddSelfToSqlSysAdmin.cmd", path);

            // step 2: encrept configuration
            string encryptConfigPath = Path.GetFullPath(Path.Combine(path, @"..\"));
            // Resolves to the parent folder, so C:\App\Installer\ becomes C:\App\.
            DorriNoDatabaseInitializer.ExecuteCommand("Encrypt_Configuration.cmd", encryptConfigPath);

            //step 3: mixed mode sql
            DorriNoDatabaseInitializer.EnableSQLServerLogon();

            return 0;
        }

        /// <summary>
        /// Display helpful information
        /// </summary>
        private static void ShowHelp()
        {
            // Written through log4net rather than straight to the console, so where it appears
            // depends on the logging configuration.
            Log.Info(@"                Jalmetix DorriNo Pharma Installer:
    /?                                Displays this help
    /i[nstall]                        Installs
    /u[ninstall]                      Uninstalls
    /p[ort]=<port>                    selects service port
    /w[ebport]=<port>                 selects web port
    /l[anguage]=<language>            selects language
    /n[ame]=""<firewallRuleName>""      specifies name for firewall rule
    /h[ash]=<adminPasswordHash>       specifies hash of admin password for restricted operations");
        }

        /// <summary>
        /// Each of the four steps has its own try, so all of them run even after a failure, and
        /// their error bits are ORed together.
        /// </summary>
        private static void TryUninstall(string oldFirewallRuleName, int oldPort, out EErrorCodes eErrorCodes, bool showErrors)
        {
            eErrorCodes = EErrorCodes.Success;

            try
            {
                var SslCert = new Netsh.DeleteSslCert(oldPort);
                if (!SslCert.CheckReturnCode(showErrors))
                {
                    eErrorCodes |= EErrorCodes.SslCert;
                }
            }
            catch (Exception ex)
            {
                 eErrorCodes |= EErrorCodes.SslCert;
                Log.Error("Jalmetix DorriNo Pharma Installer caught an unknown exception when deleting ssl cert: ", ex);
            }

            try
            {
                // Removes every certificate of the embedded PFX from the store, whatever the port.
                CertificateInstaller.UninstallCertificates();
            }
            catch(Exception ex)
            {
                eErrorCodes |= EErrorCodes.X509CertificateError;
                Log.Error("Jalmetix DorriNo Pharma Installer caught an unknown exception when uninstalling certificate(s): ", ex);
            }

            try
            {
                var firewall = new Netsh.DeleteFirewallRule(oldFirewallRuleName);
                if (!firewall.CheckReturnCode(showErrors))
                {
                    eErrorCodes |= EErrorCodes.FirewallRule;
                }
            }
            catch (Exception ex)
            {
                 eErrorCodes |= EErrorCodes.FirewallRule;
                Log.Error("Jalmetix DorriNo Pharma Installer caught an unknown exception when deleting firewall rule: ", ex);
            }

            try
            {
                var urlAcl = new Netsh.DeleteUrlAcl(oldPort);
                if (!urlAcl.CheckReturnCode(showErrors))
                {
                    eErrorCodes |= EErrorCodes.UrlAcl;
                }
            }
            catch (Exception ex)
            {
                eErrorCodes |= EErrorCodes.UrlAcl;
                Log.Error("Jalmetix DorriNo Pharma Installer caught an unknown exception when deleting url acl: ", ex);
            }
        }
    }
}
