/*
 * Links a library id and version to an indicator, with its state and a download time.
 */
using System;

namespace RalvoRix.Dto
{
    public class IndicatorLibraryDto
    {
        public string IndicatorId { get; set; }
        public string LibraryId { get; set; }
        public int LibraryVersion { get; set; }
        public IndicatorLibraryState State { get; set; }
        /// <summary>
        /// Null when no download date is set.
        /// </summary>
        public DateTime? DownloadDate { get; set; }
    }
}
