/*
 * Groups a library item with its measurement data, substance data and language-specific substance
 * data so they can be passed around together.
 */
using MeasurementService.Db.Data;

namespace MeasurementService.Db.Models
{
  public class LibraryItemWithLanguage
  {
    public LibraryItem LibraryItem { get; set; }

    public MeasurementData MeasurementData { get; set; }

    public SubstanceData SubstanceData { get; set; }

    public SubstanceLanguageSpecificData SubstanceLanguageSpecificData { get; set; }
  }
}
