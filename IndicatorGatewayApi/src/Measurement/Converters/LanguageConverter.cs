/*
 * Converts language codes to and from the indicator's format, splitting on '_' or '-'.
 */
namespace IndicatorGatewayApi.Measurement.Converters
{

    public class LanguageConverter 
    {
        public static string FromIndicatorLanguage(string indicatorLanguage)
        {
            // Only a bare code is expanded, e.g. "zh" becomes "zh_hans"; "en-US" and an unlisted
            // "fr" pass through unchanged.
            var isLang = indicatorLanguage.Split('_', '-');
            if (isLang.Length == 1)
            {
                switch (indicatorLanguage)
                {
                    case "en":
                        return "en_gb";
                    case "id":
                        return "id_id";
                    case "zh":
                        return "zh_hans";
                }
            }

            return indicatorLanguage;
        }

        public static string ToIndicatorLanguage(string language)
        {
            // Keeps only the prefix, so "zh_hans" gives "zh", while any English code maps to
            // "en_gb".
            var splits = language.Split('_', '-');
            var prefix = splits[0];
            switch (prefix)
            {
                case "en":
                    return "en_gb";
                default:
                    return prefix;
            }
        }

    }
}
