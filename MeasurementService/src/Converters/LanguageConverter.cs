/*
 * Translates language codes in two directions. FromIndicatorLanguage expands a bare code such as
 * "ja" into a fixed regional code such as "ja_jp". ToIndicatorLanguage cuts a code back to its
 * prefix, except that English always becomes "en_gb".
 */
namespace MeasurementService.Converters
{
  public class LanguageConverter
  {
      public static string FromIndicatorLanguage(string indicatorLanguage)
      {
          var parts = indicatorLanguage.Split('_', '-');
          // Only codes without '_' or '-' are expanded; "pt" or "en_us" fall through and come back
          // unchanged.
          if (parts.Length == 1)
          {
              switch (indicatorLanguage)
              {
                  case "en":
                      return "en_gb";
                  case "id":
                      return "id_id";
                  case "zh":
                      return "zh_hans";
                  case "ja":
                      return "ja_jp";
                  case "fr":
                      return "fr_fr";
                  case "pl":
                      return "pl_pl";
              }
          }

          return indicatorLanguage;
      }

      public static string ToIndicatorLanguage(string language)
      {
          var parts = language.Split('_', '-');
          // For "fr-fr" or "fr_ca" the prefix is "fr". An empty string splits into one empty part,
          // so parts[0] exists and "" is returned.
          var preFix = parts[0];
          switch (preFix)
          {
              case "en":
                  return "en_gb";
              default:
                  return preFix;
          }
      }
  }
}
