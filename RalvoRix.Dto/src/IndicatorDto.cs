/*
 * Indicator summary: ids, editable tag and contact info, online flag, last heartbeat and pairing
 * state. IndicatorInfoDto repeats these fields and adds a calibration date.
 */
namespace RalvoRix.Dto
{
    public class IndicatorDto
    {
        public string IndicatorId { get; set; }
        public string SerialNumber { get; set; }
        public string OemSerialNumber { get; set; }
        public string Tag { get; set; }
        public string ContactInfo { get; set; }
        public bool IsOnline { get; set; }
        public HeartbeatDto Heartbeat { get; set; }
        public PairingStatus PairingStatus { get; set; }
    }
}
