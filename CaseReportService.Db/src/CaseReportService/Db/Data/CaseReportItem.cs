/*
 * Maps one entry of a case report. Its composite key is the owning report's id and version plus a
 * position. This gives each report version an ordered list of items, and a position cannot repeat
 * within one version. ItemType decides how ItemValue is read.
 */
using DorriNo.Common;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaseReportService.Db.Data
{
    public class CaseReportItem
    {
        [Key]
        [Column(Order = 0)]
        [ForeignKey("CaseReport")]
        public string CaseReportId
        {
            get;
            set;
        }

        [Key]
        [Column(Order = 1)]
        [ForeignKey("CaseReport")]
        public int CaseReportVersion
        {
            get;
            set;
        }

        [IgnoreCompare]
        public CaseReport CaseReport
        {
            get;
            set;
        }

        [Key]
        [Column(Order = 2)]
        public int Order
        {
            get;
            set;
        }

        public CaseReportItemType ItemType
        {
            get;
            set;
        }

        public string ItemValue
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so an item may carry no version of its own.
        /// </summary>
        public int? Version
        {
            get;
            set;
        }

        public CaseReportItem()
        {
        }
    }
}
