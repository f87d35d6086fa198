/*
 * One command aimed at a single indicator: its id, creation data, type, target, lifecycle status,
 * debug text and system flag. LogCommandDto extends it with file position fields.
 */
using System;
using System.Collections.Generic;

namespace RalvoRix.Dto
{
    public class IndicatorCommandDto
    {
        public string Id { get; set; }

        public DateTime CreatedDate { get; set; }

        public string CreatedBy { get; set; }

        public IndicatorCommandType Type { get; set; }

        public string IndicatorId { get; set; }

        /// <summary>
        /// Starts as New (zero) when no value is set.
        /// </summary>
        public IndicatorCommandStatus Status { get; set; }

        public string DebugInfo { get; set; }

        /// <summary>
        /// Ids the command works on, as a list of strings.
        /// </summary>
        public IList<string> IdList { get; set; }

        public bool IsSystemCommand { get; set; }
    }
}
