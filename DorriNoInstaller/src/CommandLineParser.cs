/*
 * Turns arguments of the form /name or /name=value into installer settings, written through ref
 * parameters. The caller therefore preloads stored values or defaults, and only the switches that
 * are present overwrite them. Only the first letter of the lower-cased name is examined, so /i,
 * /install and /Inst all select install. An argument without a leading slash, or with an unknown
 * first letter, throws ArgumentException.
 */
using System;

namespace DorriNoInstaller
{
    public static class CommandLineParser
    {
        public const int DefaultServicePort = 9093;
        public const int DefaultWebPort = 7073;
        public const string DefaultLanguage = "en";

        public static void Parse(string[] args, ref bool uninstall, ref int servicePort, ref int webPort, ref string language, ref bool showHelp, ref string firewallRuleName, ref string adminPasswordHash)
        {
            bool install = false;

            foreach (string arg in args)
            {
                if (ParseSwitch(arg, out string sw, out string argument))
                {
                    // Example: "/P = 8080" is trimmed and lower-cased to name "p" with argument
                    // "8080", so servicePort becomes 8080.
                    switch (sw[0])
                    {
                        case '?':
                            showHelp = true;
                            break;
                        case 'i':
                            install = true;
                            break;
                        case 'u':
                            uninstall = true;
                            break;
                        case 'p':
                            // A non-numeric value throws FormatException, which is not an
                            // ArgumentException; a bare "/p" passes null and throws
                            // ArgumentNullException.
                            servicePort = int.Parse(argument);
                            break;
                        case 'w':
                            webPort = int.Parse(argument);
                            break;
                        case 'l':
                            language = argument;
                            break;
                        case 'n':
                            firewallRuleName = argument;
                            break;
                        case 'h':
                            adminPasswordHash = argument;
                            break;
                        default:
                            throw new ArgumentException("Invalid switch '" + sw + "'");
                    }
                }
                else
                {
                    throw new ArgumentException("Invalid agument '" + arg + "'");
                }
            }

            // Both false (neither /i nor /u) and both true ask for help, so "/p=9000" alone
            // installs nothing.
            if(install == uninstall)
            {
                // Display help rather than leaving nothing happening.
                showHelp = true;
            }
        }

        public static bool ParseSwitch(string arg, out string sw, out string argument)
        {
            arg = arg.Trim();

            if (arg.StartsWith("/"))
            {
                int endIndex = arg.IndexOf('=');
                if(endIndex >= 0)
                {
                    sw = arg.Substring(1, endIndex - 1).Trim().ToLower();
                    // Surrounding quotes are removed after trimming, so /n="My Rule" yields My
                    // Rule.
                    argument = Unquote(arg.Substring(endIndex + 1).Trim());
                }
                else
                {
                    sw = arg.Substring(1).Trim().ToLower();
                    argument = null;
                }
                return true;
            }

            sw = null;
            argument = null;
            return false;
        }

        /// <summary>
        /// Remove quotes around a quoted string, if those there.
        /// </summary>
        private static string Unquote(string quotedString)
        {
            if (string.IsNullOrEmpty(quotedString))
            {
                return quotedString;
            }

            // Requiring a length above 1 keeps a lone quote character from being cut into a
            // negative-length substring.
            if (quotedString.Length > 1 && quotedString[0] == '\"' && quotedString[quotedString.Length - 1] == '\"')
            {
                return quotedString.Substring(1, quotedString.Length - 2);
            }
            return quotedString;
        }
    }
}
