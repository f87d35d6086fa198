/*
 * IndicatorId is the key, so this keeps one row per indicator, holding a file id and an integer
 * position.
 */
using DorriNo.Common;
using DorriNo.Common.Db;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RalvoRix.Db.Data
{
    public class LogPosition : BaseModel
    {
        [Key]
        public string IndicatorId { get; set; }
        public string FileId { get; set; }
        public int Position { get; set; }
    }
}
