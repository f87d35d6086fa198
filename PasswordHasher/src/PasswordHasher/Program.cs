/*
 * Reads the log4net configuration, parses the arguments and logs either the help text or the
 * result of Passwords.CreateHash for the given password, returning an exit code. A parse error
 * logs its message and returns InvalidArgs (2). Without a password, help is shown and MissingArg
 * (1) is returned, unless /? asked for help, which returns Success.
 */
using System;
using DorriNo.Common.Authorization;
using log4net;

namespace PasswordHasher
{
    static class Program
    {
        static readonly ILog Log = LogManager.GetLogger(typeof(Program));

        [Flags]
        private enum EErrorCodes
        {
            Success = 0,
            MissingArg = 1,
            InvalidArgs = 2
        };
        static int Main (string[] args)
        {
            // Runs before parsing so that parse errors are already written through the configured
            // logger.
            log4net.Config.XmlConfigurator.Configure();

            bool showHelp = false;
            string password = null;

            try
            {
                CommandLineParser.Parse(args, ref showHelp, ref password);
            }
            catch (ArgumentException e)
            {
                Log.Error("Jalmetix DorriNo Pharma Password Hasher: " + e.Message +
                    ". PasswordHasher.exe /? for help");
                return (int)EErrorCodes.InvalidArgs;
            }

            if (showHelp || password == null)
            {
                ShowHelp();

                if (!showHelp)
                    return (int)EErrorCodes.MissingArg;
                else
                    return (int)EErrorCodes.Success;
            }

            // An empty password, as from "/p=", logs an empty line instead of being hashed.
            Log.Info(string.IsNullOrEmpty(password) ? "" : Passwords.CreateHash(password));
            return (int)EErrorCodes.Success;
        }

        static void ShowHelp()
        {
            Log.Info("                Jalmetix DorriNo Pharma Password Hasher:\r\n" +
                "    /?                                Displays this help\r\n" +
                "    /p[assword]=<password>            Password to be hashed");
        }
    }
}
