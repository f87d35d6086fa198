using System;

namespace DorriNo.Common.Utils
{
    public static class HexHelper
    {
        /// <summary>
        /// "1F" or "0x1F" gives 31; null or empty gives 0.
        /// </summary>
        public static int HexToInt(string hex)
        {
            if (string.IsNullOrWhiteSpace(hex))
                return 0;
            return Convert.ToInt32(hex.Trim(), 16);
        }

        public static string ToHex(int value)
        {
            return value.ToString("X");
        }
    }
}
