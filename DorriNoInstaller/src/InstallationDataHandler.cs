/*
 * Stores the installer's last settings as a small XML document and reads them back.
 * TryParseInstallationData copies each child element that is present into its ref parameter. It
 * returns true when at least one was found and leaves the others untouched, so the caller's
 * defaults apply.
 */
using System;
using System.Xml;
using log4net;

namespace DorriNoInstaller
{
    public static class InstallationDataHandler
    {
        /// <summary>
        /// An empty root with no children, written after an uninstall; parsing it returns false.
        /// </summary>
        public const string DefaultInstallation = @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<dorriNo>
</dorriNo>
";

        public const string InstallationFormat = @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<dorriNo>
  <servicePort>{0}</servicePort>
  <webPort>{1}</webPort>
  <language>{2}</language>
  <firewallRuleName>{3}</firewallRuleName>
</dorriNo>
";

        private static readonly ILog Log = LogManager.GetLogger(typeof(InstallationDataHandler));

        public static string GenerateInstallationData(int servicePort, int webPort, string language, string firewallRuleName)
        {
            // Example: (9093, 7073, "en", "Rule") fills the four elements in that order.
            return string.Format(InstallationFormat, servicePort, webPort, language, firewallRuleName);
        }

        public static bool TryParseInstallationData(string xml, ref int? servicePort, ref int? webPort, ref string language, ref string firewallRuleName)
        {
            // Covers a freshly created, empty record file on a first run.
            if (string.IsNullOrWhiteSpace(xml))
            {
                return false;
            }

            XmlDocument document = new XmlDocument();
            bool success = false;
            try
            {
                document.LoadXml(xml);
                // The root element must be named exactly dorriNo, because the XPath match is
                // case-sensitive.
                XmlNode rootNode = document.SelectSingleNode("dorriNo");
                if (rootNode != null)
                {
                    XmlNode firewallRuleNameNode = rootNode.SelectSingleNode("firewallRuleName");
                    if (firewallRuleNameNode != null)
                    {
                        firewallRuleName = firewallRuleNameNode.InnerText;
                        success = true;
                    }

                    XmlNode servicePortNode = rootNode.SelectSingleNode("servicePort");
                    if (servicePortNode != null)
                    {
                        // Assignments are not rolled back: if servicePort is not a number,
                        // firewallRuleName has already been set, yet the method returns false.
                        servicePort = int.Parse(servicePortNode.InnerText);
                        success = true;
                    }

                    XmlNode webPortNode = rootNode.SelectSingleNode("webPort");
                    if (webPortNode != null)
                    {
                        webPort = int.Parse(webPortNode.InnerText);
                        success = true;
                    }

                    XmlNode languageNode = rootNode.SelectSingleNode("language");
                    if (languageNode != null)
                    {
                        language = languageNode.InnerText;
                        success = true;
                    }

                    return success;
                }
            }
            catch(Exception ex)
            {
                // The whole document text is included in the log entry.
                Log.Error("Could not parse installation data \"" + xml + "\": ", ex);
            }

            return false;
        }
    }
}
