/*
 * Prepares a local SQL Server for the service. It sets LoginMode to 2 (mixed authentication) in
 * the registry for each instance key it finds, under both the native and the WOW6432Node paths. It
 * then restarts the SQLEXPRESS service so the setting takes effect. ExecuteCommand runs a shell
 * command and copies its output and error lines to the log. All entry points catch and log every
 * exception and return nothing, so callers cannot tell success from failure.
 */
using System;
using System.Diagnostics;
using log4net;
using Microsoft.Win32;
using System.ServiceProcess;

namespace DorriNoInstaller
{
    public static class DorriNoDatabaseInitializer
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DorriNoDatabaseInitializer));

        public static void EnableSQLServerLogon()
        {
            try
            {
                bool is64BitOS = Environment.Is64BitOperatingSystem;
                // On a 64-bit OS the 64-bit view is opened, so the first path reaches native keys
                // and the WOW6432Node path reaches 32-bit installs.
                RegistryKey localKey = RegistryKey.OpenBaseKey(
                    RegistryHive.LocalMachine,
                    is64BitOS ? RegistryView.Registry64 : RegistryView.Registry32);

                string path = @"SOFTWARE\Microsoft\Microsoft SQL Server";
                // Each path has its own catch, so a missing base key (OpenSubKey returns null and
                // the loop throws) only skips that path.
                TryResetRegistryToMixedMode(localKey, path);

                if(is64BitOS)
                {
                    path = @"SOFTWARE\WOW6432Node\Microsoft\Microsoft SQL Server";
                    TryResetRegistryToMixedMode(localKey, path);
                }

                // Runs whether or not any value was changed.
                RestartSQLServer();
            }
            catch (Exception ex)
            {
                Log.Error("Failed to enable sql server login", ex);
            }
        }

        private static void TryResetRegistryToMixedMode(RegistryKey localKey, string basePath)
        {
            try
            {
                Log.Info("Modify registry.");
                using (var regKey = localKey.OpenSubKey(basePath))
                {
                    foreach (var subkeyName in regKey.GetSubKeyNames())
                    {
                        if (subkeyName.Contains("MSSQL"))
                        {
                            // For a subkey X whose name contains MSSQL, this opens
                            // basePath\X\MSSQLServer for writing; subkeys without that child give
                            // null and are skipped.
                            using (var regKeyVersion = localKey.OpenSubKey(basePath + @"\" + subkeyName + @"\MSSQLServer", true))
                            {
                                if (regKeyVersion != null)
                                {
                                    var registryValue = regKeyVersion.GetValue("LoginMode");
                                    // Only an existing LoginMode is changed; an absent one stays
                                    // absent. A non-numeric value makes int.Parse throw, which
                                    // ends the scan of this path.
                                    if (registryValue != null && int.Parse(registryValue.ToString()) != 2)
                                    {
                                        regKeyVersion.SetValue("LoginMode", 2);
                                    }
                                }
                            }
                        }
                    }
                }
                Log.Info("Successfully modified registry.");
            }
            catch (Exception ex)
            {
                Log.Error("Failed to reset value from registry", ex);
            }
        }

        private static void RestartSQLServer()
        {
            try
            {
                Log.Info("Restart sql server.");

                var sc = new ServiceController("MSSQL$SQLEXPRESS", Environment.MachineName);
                // A stopped service is left stopped. WaitForStatus has no timeout, so a service
                // that never reaches the state blocks here.
                if (sc.Status.Equals(ServiceControllerStatus.Running))
                {
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped);
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running);
                }
                Log.Info("Restart successful.");
            }
            catch(Exception ex)
            {
                Log.Error("Failed to restart sql server", ex);
            }
        }

        public static void ExecuteCommand(string command, string startDirectory)
        {
            try
            {
                Log.Info("Running command " + command + " " + startDirectory);
                // cmd /c runs the command and exits. The working directory lets a bare script name
                // resolve, and output redirection requires UseShellExecute false.
                using (var process = Process.Start(new ProcessStartInfo
            ("cmd.exe", "/c " + command)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    WorkingDirectory = startDirectory
                }))
                {
                    process.OutputDataReceived += (sender, e) =>
                    {
                        // e.Data is null once the stream ends, which logs one empty output line.
                        Log.Info("Command output: " + e.Data);
                    };
                    process.BeginOutputReadLine();

                    process.ErrorDataReceived += (sender, e) =>
                    {
                        Log.Error("Command error: " + e.Data);
                    };
                    process.BeginErrorReadLine();

                    // The exit code is not read, so a failing script shows only in the log.
                    process.WaitForExit();
                    process.Close();
                    Log.Info("Command finished.");
                }
            }
            catch(Exception ex)
            {
                Log.Error("Command failed", ex);
            }
        }
    }
}
