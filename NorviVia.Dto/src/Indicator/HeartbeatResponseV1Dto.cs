using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using NorviVia.Dto.Measurement;

namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// Represents the received heartbeat information from indicators.
    /// </summary>
    public class HeartbeatResponseV1Dto
    {
        /// <summary>
        /// Timestamp. Example: "2018-04-25T10:35:00.4180000+02:00"
        /// </summary>
        [Required]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// List of commands that the indicator should execute.
        /// </summary>
        [Required]
        public IList<IndicatorCommandV1Dto> Commands { get; set; }

        /// <summary>
        /// Heartbeat interval. Example: 15
        /// </summary>
        [Required]
        public int HeartbeatInterval { get; set; }
    }
}
