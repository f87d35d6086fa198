/*
 * Records the state of one library version on one indicator, with an optional download date, and
 * links to the Indicator through IndicatorId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DorriNo.Common;
using DorriNo.Common.Db;

namespace RalvoRix.Db.Data
{
    public enum IndicatorLibraryState
    {
        New = 0,
        Pending = 1,
        Active = 2,
        Removed = 3,
        Upgraded = 4,
        Failed = 5
    }

    public class IndicatorLibrary : BaseModel
    {
        [Key]
        public int Id { get; set; }
        /// <summary>
        /// This property is virtual, so EF can load the owning Indicator lazily when proxies are
        /// enabled.
        /// </summary>
        [ForeignKey("IndicatorId")]
        public virtual Indicator Indicator { get; set; }
        public string IndicatorId { get; set; }
        public string LibraryId { get; set; }
        public int LibraryVersion { get; set; }
        /// <summary>
        /// An unset State is New, value 0.
        /// </summary>
        public IndicatorLibraryState State { get; set; }
        public System.DateTime? DownloadDate { get; set; }
    }
}
