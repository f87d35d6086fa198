using System;

namespace DorriNo.Common
{
    public static class KeyGenerator
    {
        /// <summary>
        /// A new unique string key, 32 hex digits.
        /// </summary>
        public static string GenerateKey()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
