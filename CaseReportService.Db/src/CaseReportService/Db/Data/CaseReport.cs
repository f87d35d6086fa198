using DorriNo.Common;
using DorriNo.Common.Db;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaseReportService.Db.Data
{
    /// <summary>
    /// One row per (Id, Version) pair, so the same Id repeats once for each version of a report.
    /// </summary>
    public class CaseReport : BaseModel
    {
        // Id and version is a compount key.
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)] // primary key is not auto generated
        [Index("IX_Id", 1, IsUnique = false)] // Unique is false since we are not using the id constraint in a foreign key relation thus we can't have unique ids.
        public string Id { get; set; }

        /// <summary>
        /// Second part of the composite key, after Id; CaseReportItem refers to both parts in the
        /// same order.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        public int Version
        {
            get;
            set;
        }

        /// <summary>
        /// A list of reference to all the elements inside of the report. 
        /// A reference can be a html file, an image file or a measurement.
        /// </summary>
        [IgnoreCompare]
        public ICollection<CaseReportItem> Items
        {
            get;
            set;
        }

        [IgnoreCompare]
        public CaseReportState State { get; set; }
        public string Tag { get; set; }

        /// <summary>
        /// Stored as a plain string; no date format is enforced here.
        /// </summary>
        public string Time { get; set; }

        public CaseReport() : base()
        {
          
        }
    }
}
