/*
 * Heartbeat reply holding a timestamp, a list of typed IndicatorCommandDto commands and a
 * heartbeat interval.
 */
using System;
using System.Collections.Generic;

namespace RalvoRix.Dto
{
    public class HeartbeatResponseDto
    {
        public DateTime Timestamp { get; set; }
        public IList<IndicatorCommandDto> Commands { get; set; }
        public int HeartbeatInterval { get; set; }
    }
}
