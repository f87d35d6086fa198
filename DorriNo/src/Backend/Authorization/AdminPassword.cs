/*
 * Reads an admin password hash from a fixed key in the 64-bit local-machine registry view and uses
 * it to decide whether restricted operations are available and to check passwords. CorrectHash
 * reads the registry again on every access, and both RestrictedOpsEnabled and Validate go through
 * it, so adding or removing the value takes effect on the next call. A missing key, a missing
 * value or a non-string value gives null, which turns restricted operations off and makes every
 * password fail.
 */
using DorriNo.Common.Authorization;
using log4net;
using Microsoft.Win32;
using System;

namespace DorriNo.StandaloneApp.Backend.Authorization
{
    public static class AdminPassword
    {
        private const string Key = @"Software\Jalmetix AB\Jalmetix DorriNo Pharma\Users\Admin";
        private const string Name = "PasswordHash";
        private static readonly ILog Log = LogManager.GetLogger(typeof(AdminPassword));

        /// <summary>
        /// True only when the stored hash is present and not blank; the hash is not checked for
        /// form.
        /// </summary>
        public static bool RestrictedOpsEnabled
        {
            get
            {
                var correctHash = CorrectHash;

                if (string.IsNullOrWhiteSpace(correctHash))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Validates password against the correct hash.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns>True if the password is correct.</returns>
        public static bool Validate(string password)
        {
            var correctHash = CorrectHash;

            if (string.IsNullOrWhiteSpace(correctHash))
            {
                return false;
            }

            try
            {
                // A null or empty password returns false without calling the hash check, and any
                // exception from Passwords.ValidatePassword is logged and also gives false.
                if (!string.IsNullOrEmpty(password))
                {
                    return Passwords.ValidatePassword(password, correctHash);
                }
            }
            catch (Exception e)
            {
                Log.Error("Error validating Admin password", e);
            }

            return false;
        }

        public static string CorrectHash
        {
            get
            {
                // Registry64 is requested explicitly, so a 32-bit process reads the same key as a
                // 64-bit one and is not redirected to the 32-bit view.
                using (var lm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (var admin = lm.OpenSubKey(Key))
                    {
                        if (admin != null)
                        {
                            return admin.GetValue(Name) as string;
                        }
                    }
                }

                return null;
            }
        }
    }
}
