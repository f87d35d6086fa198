/*
 * Device state carried inside IndicatorConfigurationDto as DeviceInfo: status, MAC address,
 * battery level, three temperatures, storage details, calibration date and heartbeat interval.
 * BatteryLevel is a string, so any reader must parse it before using it as a number.
 */
using System;

namespace RalvoRix.Dto
{
    public class DeviceInfoDto
    {
        public IndicatorStatus Status { get; set; }
        public string MacAddress { get; set; }
        public string BatteryLevel { get; set; }
        public double AmbientTemperature { get; set; }
        public DeviceInfoStorageDto Storage { get; set; }
        public string UserId { get; set; }
        public DateTimeOffset CalibrationDate { get; set; }
        public double ChassisTemperature { get; set; }
        public Int32 HeartbeatInterval { get; set; }
        public double LaserTemperature { get; set; }
    }
}
