using System;
using System.Linq;
using System.Security.Cryptography;

namespace DorriNo.Common.Authorization
{
    /// <summary>
    /// Salted password hashing with PBKDF2-SHA1.
    /// </summary>
    /// <remarks>
    /// https://crackstation.net/hashing-security.htm
    /// http://msdn.microsoft.com/en-us/library/system.security.cryptography.rfc2898derivebytes.aspx
    /// </remarks>
    public class Passwords
    {
        /// <summary>
        /// The salt byte size, 24 = 192 bits
        /// </summary>
        public const int SaltByteSize = 24;

        /// <summary>
        /// The hash byte size, must match to the underlying hash e.g. 20 for SHA-1, 32 for SHA-256, 64 for SHA-512.
        /// With PBKDF2 any key length can be used in general regardless of the hash function used to calculate the key.
        /// </summary>
        public const int HashByteSize = 24;

        /// <summary>
        /// The PBKDF2 iteration count of new hashes. Each hash stores its own count, so hashes made with fewer
        /// iterations still validate.
        /// </summary>
        public const int Pbkdf2Iterations = 100000;

        public const int IterationIndex = 0;
        public const int SaltIndex = 1;
        public const int Pbkdf2Index = 2;
        private static readonly int DefaultMinPasswordLength = 12;
        private static readonly int DefaultMaxPasswordLength = 14;

        private static readonly char[] PasswordCharsLcase = "abcdefgijkmnopqrstwxyz".ToCharArray();
        private static readonly char[] PasswordCharsUcase = "ABCDEFGHJKLMNPQRSTWXYZ".ToCharArray();
        private static readonly char[] PasswordCharsNumeric = "23456789".ToCharArray();
        private static readonly char[] PasswordCharsSpecial = "*$-+?_&=!%{}/".ToCharArray();

        [Flags]
        public enum PasswordRuleViolations
        {
            None = 0,
            Empty = 1,
            Short = 2,
            MissingGroup = 4,
            ForbiddenCharacter = 8,
            Repetition = 16
        }

        public static string CreateHash(string password)
        {
            // Generate a random salt
            var csprng = new RNGCryptoServiceProvider();
            var salt = new byte[SaltByteSize];
            csprng.GetBytes(salt);

            // Hash the password and encode the salt with the iteration count
            var iterations = Pbkdf2Iterations;
            var hash = PBKDF2(password, salt, iterations, HashByteSize);

            // merge all values with the separator into a single string
            return string.Format("{0}:{1}:{2}", iterations, Convert.ToBase64String(salt), Convert.ToBase64String(hash));
        }

        public static bool ValidatePassword(string password, string correctHash)
        {
            // split merged values back to separate values by the separator
            var split = correctHash.Split(':');

            var iterations = int.Parse(split[IterationIndex]);
            var salt = Convert.FromBase64String(split[SaltIndex]);
            var hash = Convert.FromBase64String(split[Pbkdf2Index]);

            var testHash = PBKDF2(password, salt, iterations, hash.Length);
            return SlowEquals(hash, testHash);
        }

        /// <summary>
        /// Compares two byte arrays in length-constant time. This comparison
        /// method is used so that password hashes cannot be extracted from
        /// on-line systems using a timing attack and then attacked off-line.
        /// </summary>
        /// <param name="a">The left part.</param>
        /// <param name="b">The right part.</param>
        /// <returns>
        ///     <value>true</value> if both byte arrays are equal; otherwise, <value>false</value>.
        /// </returns>
        private static bool SlowEquals(byte[] a, byte[] b)
        {
            var diff = (uint)a.Length ^ (uint)b.Length;
            for (var i = 0; i < a.Length && i < b.Length; i++)
                diff |= (uint)(a[i] ^ b[i]);
            return diff == 0;
        }

        /// <summary>
        /// Computes the PBKDF2-SHA1 hash of a password.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="salt">The salt.</param>
        /// <param name="iterations">The PBKDF2 iteration count.</param>
        /// <param name="outputBytes">The length of the hash to generate, in bytes.</param>
        /// <returns>A hash of the password.</returns>
        private static byte[] PBKDF2(string password, byte[] salt, int iterations, int outputBytes)
        {
            var pbkdf2 = new Rfc2898DeriveBytes(password, salt);
            pbkdf2.IterationCount = iterations;
            return pbkdf2.GetBytes(outputBytes);
        }


        /// <summary>
        ///     Generates a random password of the default length using the following character sets:
        ///     <list type="bullet">
        ///         <item>
        ///             <description>"abcdefgijkmnopqrstwxyz" (lower case alpha)</description>
        ///         </item>
        ///         <item>
        ///             <description>"ABCDEFGHJKLMNPQRSTWXYZ" (upper case alpha)</description>
        ///         </item>
        ///         <item>
        ///             <description>"23456789" (numeric)</description>
        ///         </item>
        ///         <item>
        ///             <description>"*$-+?_&amp;=!%{}/" (special characters)</description>
        ///         </item>
        ///     </list>
        /// </summary>
        /// <returns>A random password</returns>
        public static string Generate()
        {
            return Generate(DefaultMinPasswordLength, DefaultMaxPasswordLength);
        }

        /// <summary>
        ///     Generates a random password of a specified range using the following character sets:
        ///     <list type="bullet">
        ///         <item>
        ///             <description>"abcdefgijkmnopqrstwxyz" (lower case alpha)</description>
        ///         </item>
        ///         <item>
        ///             <description>"ABCDEFGHJKLMNPQRSTWXYZ" (upper case alpha)</description>
        ///         </item>
        ///         <item>
        ///             <description>"23456789" (numeric)</description>
        ///         </item>
        ///         <item>
        ///             <description>"*$-+?_&amp;=!%{}/" (special characters)</description>
        ///         </item>
        ///     </list>
        /// </summary>
        /// <param name="length">The length of the password to generate.</param>
        /// <returns>A random pasword.</returns>
        public static string Generate(int length)
        {
            return Generate(length, length);
        }

        /// <summary>
        ///     Generates a random password with a length between the specified ranges using the following character
        ///     sets:
        ///     <list type="bullet">
        ///         <item>
        ///             <description>"abcdefgijkmnopqrstwxyz" (lower case alpha)</description>
        ///         </item>
        ///         <item>
        ///             <description>"ABCDEFGHJKLMNPQRSTWXYZ" (upper case alpha)</description>
        ///         </item>
        ///         <item>
        ///             <description>"23456789" (numeric)</description>
        ///         </item>
        ///         <item>
        ///             <description>"*$-+?_&amp;=!%{}/" (special characters)</description>
        ///         </item>
        ///     </list>
        /// </summary>
        /// <param name="minLength">Minimum length of the generated password.</param>
        /// <param name="maxLength">Maximum length of the generated password</param>
        /// <returns>
        ///     A random password if the input is valid, NULL if the input is invalid.
        /// </returns>
        public static string Generate(int minLength, int maxLength)
        {
            // Make sure that input parameters are valid.
            if (minLength <= 0 || maxLength <= 0 || minLength > maxLength)
                return null;

            // Create a local array containing supported password characters
            // grouped by types. You can remove character groups from this
            // array, but doing so will weaken the password strength.
            var charGroups = new[]
            {
                PasswordCharsLcase.ToArray(),
                PasswordCharsUcase.ToArray(),
                PasswordCharsNumeric.ToArray(),
                PasswordCharsSpecial.ToArray()
            };

            // Use this array to track the number of unused characters in each
            // character group.
            var charsLeftInGroup = new int[charGroups.Length];

            // Initially, all characters in each group are not used.
            for (var i = 0; i < charsLeftInGroup.Length; i++)
                charsLeftInGroup[i] = charGroups[i].Length;

            // Use this array to track (iterate through) unused character groups.
            var leftGroupsOrder = new int[charGroups.Length];

            // Initially, all character groups are not used.
            for (var i = 0; i < leftGroupsOrder.Length; i++)
                leftGroupsOrder[i] = i;

            // Use a cryptographic random number generator for all random choices.
            var random = new RNGCryptoServiceProvider();

            // This array will hold password characters.
            char[] password = null;

            // Allocate appropriate memory for the password.
            if (minLength < maxLength)
                password = new char[NextRandom(random, minLength, maxLength + 1)];
            else
                password = new char[minLength];

            // Index of the next character to be added to password.
            int nextCharIdx;

            // Index of the next character group to be processed.
            int nextGroupIdx;

            // Index which will be used to track not processed character groups.
            int nextLeftGroupsOrderIdx;

            // Index of the last unprocessed characters in a group.
            int lastCharIdx;

            // Index of the last unprocessed group.
            var lastLeftGroupsOrderIdx = leftGroupsOrder.Length - 1;

            // Generate password characters one at a time.
            for (var i = 0; i < password.Length; i++)
            {
                // If it's the first character, position is targeted into the entire array
                // - all character groups. Otherwise, script position for further security.
                if (lastLeftGroupsOrderIdx == 0)
                    nextLeftGroupsOrderIdx = 0;
                else
                    nextLeftGroupsOrderIdx = NextRandom(random, 0, lastLeftGroupsOrderIdx);

                // Get the actual index of the character group, from which we will
                // pick the next character.
                nextGroupIdx = leftGroupsOrder[nextLeftGroupsOrderIdx];

                // Index of the last unprocessed characters in this group.
                lastCharIdx = charsLeftInGroup[nextGroupIdx] - 1;

                // If only one unprocessed character is left, pick it, otherwise
                // get a random character.
                if (lastCharIdx == 0)
                    nextCharIdx = 0;
                else
                    nextCharIdx = NextRandom(random, 0, lastCharIdx + 1);

                // Add this character to the password
                password[i] = charGroups[nextGroupIdx][nextCharIdx];

                // If we processed the last character in this group, start over.
                if (lastCharIdx == 0)
                {
                    charsLeftInGroup[nextGroupIdx] = charGroups[nextGroupIdx].Length;
                }
                else
                {
                    // There are more unprocessed characters left.
                    // Swap processed character with the last unprocessed character
                    // so that we don't pick it until we process all characters in
                    // this group.
                    if (lastCharIdx != nextCharIdx)
                    {
                        var temp = charGroups[nextGroupIdx][lastCharIdx];
                        charGroups[nextGroupIdx][lastCharIdx] =
                            charGroups[nextGroupIdx][nextCharIdx];
                        charGroups[nextGroupIdx][nextCharIdx] = temp;
                    }

                    // Decrement the number of unprocessed characters in
                    // this group.
                    charsLeftInGroup[nextGroupIdx]--;
                }

                // If we processed the group, get rid of it.
                if (lastLeftGroupsOrderIdx == 0)
                {
                    lastLeftGroupsOrderIdx = leftGroupsOrder.Length - 1;
                }
                else
                {
                    // Swap processed group with the last unprocessed group
                    // so that we don't pick it until we process all groups.
                    if (lastLeftGroupsOrderIdx != nextLeftGroupsOrderIdx)
                    {
                        var temp = leftGroupsOrder[lastLeftGroupsOrderIdx];
                        leftGroupsOrder[lastLeftGroupsOrderIdx] =
                            leftGroupsOrder[nextLeftGroupsOrderIdx];
                        leftGroupsOrder[nextLeftGroupsOrderIdx] = temp;
                    }

                    // Decrement the number of unprocessed groups.
                    lastLeftGroupsOrderIdx--;
                }
            }

            // Convert password characters into a string and return the result.
            return new string(password);
        }

        /// <summary>
        /// Returns a uniformly distributed random number in [minValue, maxValue).
        /// </summary>
        private static int NextRandom(RandomNumberGenerator rng, int minValue, int maxValue)
        {
            if (maxValue <= minValue)
                return minValue;
            var range = (uint)(maxValue - minValue);
            var limit = uint.MaxValue - uint.MaxValue % range;
            var bytes = new byte[4];
            uint value;
            do
            {
                rng.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            } while (value >= limit);
            return (int)(minValue + value % range);
        }

        public static PasswordRuleViolations ValidateRules(string password, int minLength,
    System.Collections.Generic.IEnumerable<char[]> requiredGroups)
        {
            var result = PasswordRuleViolations.None;

            if (string.IsNullOrEmpty(password))
                result |= PasswordRuleViolations.Empty;
            else
            {
                if (password.Length < minLength)
                    result |= PasswordRuleViolations.Short;

                if (requiredGroups != null && requiredGroups.Any() &&
                    requiredGroups.Any(rg => password.IndexOfAny(rg) == -1))
                {
                    result |= PasswordRuleViolations.MissingGroup;
                }
            }


            return result;
        }
   }
}
