/*
 * Periodic status report from an indicator. It carries pairing, identity, model, software and
 * firmware versions, addresses, status and its own heartbeat interval. Both IndicatorDto and
 * IndicatorInfoDto embed one as Heartbeat.
 */
using System;

namespace RalvoRix.Dto
{
    public class HeartbeatDto
    {
        public string PairedServerId { get; set; }
        /// <summary>
        /// Kept separate from Timestamp below, so one report holds two times side by side.
        /// </summary>
        public DateTime ServerTimestamp { get; set; }
        public string ExternalIpAddress { get; set; }
        public string IndicatorId { get; set; }
        public string SerialNumber { get; set; }
        public string OemSerialNumber { get; set; }
        public String ModelName { get; set; }
        public String ProductType { get; set; }
        public DateTime Timestamp { get; set; }
        public string UserId { get; set; }
        public string FirmwareVersion { get; set; }
        public string SoftwareVersion { get; set; }
        public IndicatorStatus Status { get; set; }
        public string IpAddress { get; set; }
        public string MacAddress { get; set; }
        public Int32 HeartbeatInterval { get; set; }
        /// <summary>
        /// Nullable, so null means no factory reset time was given in this report.
        /// </summary>
        public DateTime? FactoryResetPerformed { get; set; }
    }
}
