/*
 * Turns command-line arguments of the form "/switch" or "/switch=value" into a help flag and a
 * password, throwing ArgumentException for anything else. Parse walks the arguments in order,
 * ParseSwitch splits each one into a lower-cased switch name and an optional value, and Unquote
 * strips one pair of surrounding double quotes from that value.
 */
using System;

namespace PasswordHasher
{
    public static class CommandLineParser
    {
        public static void Parse (string[] args, ref bool showHelp, ref string password)
        {
            foreach (string arg in args)
            {
                string sw;
                string argument;

                // Only the first character of the switch is checked, so "/p", "/password" and
                // "/pwd=x" all set the password. A bare "/" or "/=x" yields '\0' and throws. A
                // later argument overwrites an earlier one.
                if (ParseSwitch(arg, out sw, out argument))
                    switch (sw.Length > 0 ? sw[0] : '\0')
                    {
                        case '?':
                            showHelp = true;
                            break;
                        case 'p':
                            password = argument;
                            break;
                        default:
                            throw new ArgumentException("Invalid switch '" + sw + "'");
                    }
                else
                    throw new ArgumentException("Invalid agument '" + arg + "'");
            }
        }

        static bool
            ParseSwitch(string arg, out string sw, out string argument)
        {
            arg = arg.Trim();
            if (arg.StartsWith("/"))
            {
                // The split is at the first '=', so "/p=a=b" gives switch "p" and value "a=b".
                int n = arg.IndexOf('=');

                if (n >= 0)
                {
                    sw = arg.Substring(1, n - 1).Trim().ToLower();
                    argument = Unquote(arg.Substring(n + 1).Trim());
                }
                else
                {
                    sw = arg.Substring(1).Trim().ToLower();
                    // "/p" without '=' sets the password to null, which Program treats as missing.
                    argument = null;
                }
                return true;
            }
            sw = null;
            argument = null;
            return false;
        }

        static string Unquote (string quotedString)
        {
            if (string.IsNullOrEmpty(quotedString))
                return quotedString;

            // Length > 1 keeps a lone quote unchanged, while "\"\"" becomes an empty string.
            if (quotedString.Length > 1 &&
                quotedString[0] == '\"' &&
                quotedString[quotedString.Length - 1] == '\"')
                return quotedString.Substring(1, quotedString.Length - 2);
            else
                return quotedString;
        }
    }
}
