using System;
using System.Globalization;

namespace DorriNo.Common.Utils
{
    public static class DateTimeFormatter
    {
        /// <summary>
        /// e.g. 2019-07-18 09:23:53, no time zone: the form the audit log service parses back
        /// (AuditLogService.MapperConfig).
        /// </summary>
        public static string FormatDateTime(DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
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
