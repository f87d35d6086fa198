/*
 * Stores one log line per indicator and index, with a file id, timestamp, user id and message.
 */
using System;
using DorriNo.Common;
using DorriNo.Common.Db;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RalvoRix.Db.Data
{
    public class LogEntry : BaseModel
    {
        [Key]
        [Column(Order = 0)]
        [Index]
        public string IndicatorId { get; set; }
        /// <summary>
        /// The composite key is (IndicatorId, Index) in that column order, so an Index can repeat
        /// across indicators but not within one.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        public int Index { get; set; }

        public string FileId { get; set; }

        public DateTime Timestamp { get; set; }

        public string UserId { get; set; }

        public string Message { get; set; }
    }
}
