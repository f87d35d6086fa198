/*
 * Checks a cipher token string in three steps: it parses the token, optionally rejects an Id it
 * has already seen, and checks the timestamp against a one-minute maximum age. Any exception
 * during these steps is logged at Info level and treated as a failed check.
 */
namespace DorriNo.Common.Web.Owin.Middleware.Private {
    using System;
    using Cache;
    using DorriNo.Common.Cipher;

    using log4net;

    public class CipherTokenVerifier : ICipherTokenVerifier {
        private readonly ICache cache;
        private readonly ILog log;
        private readonly byte[] key;
        private readonly byte[] salt;
        private readonly int? iterations;
        private readonly TimeSpan maxAge = TimeSpan.FromMinutes(1);
        private static readonly object cacheLock = new object();

        public CipherTokenVerifier(ICache cache, ILog log) {
            this.cache = cache;
            this.log = log;
        }

        public bool VerifyToken(string tokenString, bool useGuid) {
            var c = new CipherToken(key, salt, iterations);
            CipherToken.Token token;
            try {
                token = c.FromTokenString(tokenString);
                
                if (useGuid) {
                    // The static lock makes the check-and-add atomic across all instances, so when
                    // two concurrent requests share an Id only the first passes. The Id is
                    // recorded for one minute before the timestamp check, even if that check then
                    // fails.
                    lock (cacheLock) {
                        if (cache.ContainsKey(token.Id)) {
                            return false;
                        }

                        cache.Add(token.Id, "x", maxAge);
                    }
                }

                return token.VerifyTimestamp(maxAge);
            }
            catch (Exception e) {
                log.Info("Invalid token.", e);
            }

            return false;
        }
    }
}
