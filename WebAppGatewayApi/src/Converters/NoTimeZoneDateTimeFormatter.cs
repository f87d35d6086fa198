/*
 * Writes dates to the second, dropping fractional seconds and any time zone offset.
 */
using Newtonsoft.Json.Converters;

namespace WebAppGatewayApi.Converters
{
    public class NoTimeZoneDateTimeFormatter : IsoDateTimeConverter
    {
        public NoTimeZoneDateTimeFormatter()
        {
            DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss";
        }
    }
}
