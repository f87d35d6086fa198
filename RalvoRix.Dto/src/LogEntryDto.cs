/*
 * One log line: its index, time, user id and message text. NewLogDto holds a list of these.
 */
using System;

namespace RalvoRix.Dto
{
    public class LogEntryDto
    {
        public int Index { get; set; }
        public DateTime Timestamp { get; set; }
        public string UserId { get; set; }
        public string Message { get; set; }
    }
}
