/*
 * Same fields as IndicatorDto plus a calibration date. The two classes are separate, so a field
 * added to one is not added to the other.
 */
using System;

namespace RalvoRix.Dto
{
    public class IndicatorInfoDto
    {
        public string IndicatorId { get; set; }
        public string SerialNumber { get; set; }
        public string OemSerialNumber { get; set; }
        public string Tag { get; set; }
        public string ContactInfo { get; set; }
        /// <summary>
        /// Nullable, unlike the non-nullable CalibrationDate in DeviceInfoDto.
        /// </summary>
        public DateTimeOffset? CalibrationDate { get; set; }
        public bool IsOnline { get; set; }
        public HeartbeatDto Heartbeat { get; set; }
        public PairingStatus PairingStatus { get; set; }
    }
}
