/*
 * Heartbeat reply shaped like HeartbeatResponseDto, but each command is an untyped JObject, so a
 * command may hold any JSON fields.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace RalvoRix.Dto
{
    public class DynamicHeartbeatResponseDto
    {
        public DateTime Timestamp { get; set; }
        public IList<JObject> Commands { get; set; }
        public int HeartbeatInterval { get; set; }
    }
}
