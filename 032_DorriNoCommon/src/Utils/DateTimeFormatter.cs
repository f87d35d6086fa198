using System;
using System.Globalization;

namespace DorriNo.Common.Utils
{
    public static class DateTimeFormatter
    {
        /// <summary>
        /// ISO 8601 with milliseconds, e.g. 2019-07-18T09:23:53.123; no time zone is added.
        /// </summary>
        public static string FormatDateTime(DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null gives null.
        /// </summary>
        public static string FormatDateTime(DateTime? dateTime)
        {
            return dateTime.HasValue ? FormatDateTime(dateTime.Value) : null;
        }
    }
}
