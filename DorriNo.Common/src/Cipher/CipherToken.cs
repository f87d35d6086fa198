/*
 * Issues and reads encrypted tokens whose plaintext is a Unix-epoch millisecond timestamp,
 * optionally followed by '#' and a GUID. GenerateTokenString builds a Token and encrypts its
 * ToString form with Cipher; FromTokenString decrypts and splits it back, and VerifyTimestamp
 * checks its age. Both sides must share key, salt and iterations.
 */
using System;
using System.Text;

namespace DorriNo.Common.Cipher
{
    public class CipherToken
    {
        public const int DefaultIterations = 217;

        // placeholder values, the real key and salt are configured elsewhere
        public static readonly byte[] DefaultKey = new byte[32];
        public static readonly byte[] DefaultSalt = new byte[16];

        private static readonly DateTime Jan1St1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private byte[] Key { get; }
        private byte[] Salt { get; }
        private int Iterations { get; }

        public CipherToken(string base64Key, string base64Salt, int iterations)
            : this(Convert.FromBase64String(base64Key), Convert.FromBase64String(base64Salt), iterations)
        {
        }

        /// <summary>
        /// Each null argument falls back to the matching default.
        /// </summary>
        public CipherToken(byte[] key, byte[] salt, int? iterations)
        {
            Key = key ?? DefaultKey;
            Salt = salt ?? DefaultSalt;
            Iterations = iterations ?? DefaultIterations;
        }

        public Token FromTokenString(string token)
        {
            var parts = Cipher.Decrypt(token, Key, Salt, Iterations).Split('#');
            // Any part count other than two, such as a bare "123", keeps only the timestamp; a
            // non-numeric first part makes long.Parse throw.
            if (parts.Length != 2)
                return new Token { Timestamp = long.Parse(parts[0]) };
            return new Token { Timestamp = long.Parse(parts[0]), Id = parts[1] };
        }

        public string GenerateTokenString(bool withGuid = true)
        {
            var token = new Token { Timestamp = CurrentTimeMillis() };
            if (withGuid)
                token.Id = Guid.NewGuid().ToString("N");
            return Cipher.Encrypt(token.ToString(), Key, Salt, Iterations);
        }

        private static long CurrentTimeMillis()
        {
            return (long)(DateTime.UtcNow - Jan1St1970).TotalMilliseconds;
        }

        public class Token
        {
            public string Id { get; set; }
            public long Timestamp { get; set; }

            public bool VerifyTimestamp(TimeSpan maxAge)
            {
                // Age must be strictly below maxAge; a timestamp ahead of the clock gives a
                // negative age and passes.
                return CurrentTimeMillis() - Timestamp < maxAge.TotalMilliseconds;
            }

            public override string ToString()
            {
                var builder = new StringBuilder();
                builder.Append(Timestamp);
                if (!string.IsNullOrEmpty(Id))
                {
                    builder.Append('#');
                    builder.Append(Id);
                }
                return builder.ToString();
            }
        }
    }
}
