/*
 * Writes the chosen ports and language into two files in the parent of the installer's own
 * directory. The first is the service's exe.config appSettings, which is edited in place and saved
 * only when some value differs. The second is the frontend's JavaScript settings file, which is
 * regenerated and overwritten on every call. Reconfigure derives that directory and updates the
 * config file first, then the frontend file.
 */
using System.Configuration;
using System.IO;
using System.Reflection;
using log4net;
using System.IO.Abstractions;

namespace DorriNoInstaller
{
    public static class ConfigWriter
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ConfigWriter));

        /// <summary>
        /// Real disk access through the System.IO.Abstractions wrapper.
        /// </summary>
        private static readonly IFileSystem fileSystem = new FileSystem();

        public static void Reconfigure(int servicePort, int webPort, string langauge)
        {
            string workDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Keeps everything up to and including the last backslash, so C:\App\Installer becomes
            // C:\App\. With no backslash, LastIndexOf gives -1 and the result is empty, so the
            // files resolve against the current directory.
            string gatewayDir = workDir.Substring(0, workDir.LastIndexOf('\\') + 1);

            UpdateConfigFile(Path.Combine(gatewayDir, "DorriNo.exe.config"), servicePort, webPort, langauge);

            UpdateFrontendSettings(Path.Combine(gatewayDir, @"Frontend\Application\app.settings.js"), servicePort, webPort, langauge);
        }

        public static void UpdateConfigFile(string exeConfigFileName, int servicePort, int webPort, string language)
        {
            log.Info("Reading \"" + exeConfigFileName + "\"...");
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = exeConfigFileName },
                ConfigurationUserLevel.None);

            KeyValueConfigurationCollection settings = config.AppSettings.Settings;

            bool changed = false;
            // These are separate ifs, so all three settings are checked and each change is logged,
            // even after an earlier one.
            if (UpdateSetting(settings, "ServicePort", servicePort))
            {
                changed = true;
                log.Info($"Updating \"{exeConfigFileName}\" with new ServicePort {servicePort}.");
            }
            if (UpdateSetting(settings, "WebPort", webPort))
            {
                changed = true;
                log.Info($"Updating \"{exeConfigFileName}\" with new WebPort {webPort}.");
            }
            if (UpdateSetting(settings, "Language", language))
            {
                changed = true;
                log.Info("Updating \"" + exeConfigFileName + "\" with new Language " + language + ".");
            }

            if (changed)
            {
                config.Save();
            }
            else
            {
                log.Info("\"" + exeConfigFileName + "\" is already up to date.");
            }
        }

        private static bool UpdateSetting(KeyValueConfigurationCollection settings, string key, int newValue)
        {
            // Ports are compared as decimal text, so a stored "09093" differs from 9093 and is
            // rewritten.
            return UpdateSetting(settings, key, newValue.ToString());
        }

        private static bool UpdateSetting(KeyValueConfigurationCollection settings, string key, string newValue)
        {
            // The indexer gives null for a missing key; the key is then added and counted as a
            // change.
            KeyValueConfigurationElement setting = settings[key];
            if (setting == null)
            {
                settings.Add(new KeyValueConfigurationElement(key, newValue));
                return true;
            }
            else
            {
                // Ordinal, case-sensitive comparison, so a stored "EN" against "en" counts as a
                // change.
                if (setting.Value != newValue)
                {
                    setting.Value = newValue;
                    return true;
                }
                return false;
            }
        }

        public static void UpdateFrontendSettings(string webAppSettingsPath, int servicePort, int webPort, string language)
        {
            // Doubled braces emit literal braces, and isDebug renders as false because "False" is
            // lower-cased. Both URLs point to localhost over https with the given ports.
            string webAppSettings = $@"var appSettings = {{
    language: ""{language}"",
    gateway: ""https://localhost:{servicePort}/WebGateway/"",
    web: ""https://localhost:{webPort}/"",
    isDebug: {false.ToString().ToLower()},
    isStandalone: true,
    productName: ""{"Jalmetix DorriNo Pharma"}"",
    productShortName: ""{"DorriNo"}"",
    indicatorProductName: ""{"Indicator 100"}"",
    threatSpectShortName: ""{"ThreatSpect"}"",
    contactName: ""{"Jalmetix"}"",
    contactUrl: ""{"http://www.jalmetix.example/contact/"}""
}}";

            log.Info($"Generating \"{webAppSettingsPath}\".");
            fileSystem.File.WriteAllText(webAppSettingsPath, webAppSettings);
        }
    }
}
