/*
 * Bundles a library with its data, one language-specific record, an item count and the languages
 * it has, into one object.
 */
using System.Collections.Generic;
using MeasurementService.Db.Data;

namespace MeasurementService.Db.Models
{
  public class LibraryWithExtendedInfo
  {
    public Library Library { get; set; }

    public LibraryData LibraryData { get; set; }

    public LibraryLanguageSpecificData LanguageSpecificData { get; set; }

    public int ItemCount { get; set; }

    public IEnumerable<string> Languages { get; set; }
  }
}
