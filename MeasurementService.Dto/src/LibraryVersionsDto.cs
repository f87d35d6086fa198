/*
 * Describes a library's published and draft version numbers, its version and current states, and
 * its CheckedOutTo value.
 */
using System;
using System.Collections.Generic;

namespace MeasurementService.Dto
{
    [Flags]
    public enum LibraryState
    {
        Draft = 1,
        Published = 2,
        Locked = 3,
        CheckedOutToYou = 4,
        CheckedOutToOther = 5,
        /// <summary>
        /// DiscardedVersion (2^29) and Deleted (2^30) are single high bits, so they can be OR-ed
        /// onto a low state; for example, Published | Deleted = 1073741826.
        /// </summary>
        DiscardedVersion = 536870912,
        Deleted = 1073741824
    }

    public class LibraryVersionsDto
    {
        public int? PublishedVersion { get; set; }
        public int? DraftVersion { get; set; }
        public LibraryState VersionState { get; set; }
        public LibraryState CurrentState { get; set; }
        public string CheckedOutTo { get; set; }
        public List<int> AllPublishedVersions { get; set; }
    }
}
