/*
 * Describes a library's version status: published and draft version numbers that may each be null,
 * a state, a checkout holder, and every published version.
 */
using System.Collections.Generic;
using MeasurementService.Db.Data;

namespace MeasurementService.Db.Models
{
  public class LibraryVersions
  {
    public int? PublishedVersion { get; set; }

    public int? DraftVersion { get; set; }

    public LibraryState State { get; set; }

    public string CheckedOutTo { get; set; }

    public List<int> AllPublishedVersions { get; set; }
  }
}
