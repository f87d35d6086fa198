/*
 * Entity class for one stored event row, holding account name, event type, event time and domain
 * name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WindowsLogService.Db.Data
{
    public class WindowsLog
    {
        /// <summary>
        /// Primary key; the first migration creates it as a database-generated identity column.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public int Id { get; set; }
        public string AccountName { get; set; }
        public string EventType { get; set; }
        public DateTime EventTime { get; set; }
        public string DomainName { get; set; }
    }
}
