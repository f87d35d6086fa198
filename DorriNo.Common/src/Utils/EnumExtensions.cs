using System;

namespace DorriNo.Common.Utils
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Parses an enum member name, ignoring case; an unknown name throws.
        /// </summary>
        public static T ParseEnum<T>(this string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
