/*
 * A command that also carries a file id and a position within that file.
 */
using System;

namespace RalvoRix.Dto
{
    public class LogCommandDto : IndicatorCommandDto
    {
        public string FileId { get; set; }
        public Int32 Position { get; set; }
    }
}
