using System;
using Newtonsoft.Json;
using RalvoRix.Dto;
using WebAppGatewayApi.Converters;

namespace WebAppGatewayApi.Indicators.Dto
{
    /// <summary>
    /// Model represent device (indicator) information
    /// </summary>
    public class DeviceInfoWebDto
    {
        /// <summary>
        /// State of device.
        /// </summary>
        public IndicatorStatus Status { get; set; }
       
        /// <summary>
        /// Device manufacturer ID. Example "ECO35d.9999.01.0001";
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// String indicating device battery level. “OK”, or “LOW”
        /// </summary>
        public string BatteryLevel { get; set; }

        /// <summary>
        /// Ambient temperature within device casing. (depreciated)
        /// </summary>
        public double AmbientTemperature { get; set; }

        /// <summary>
        /// Indicator storage space in bytes.
        /// </summary>
        public DeviceInfoStorageDto Storage { get; set; }

        /// <summary>
        /// User Id currently logged in
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Date last calibrated
        /// </summary>
        [JsonConverter(typeof(NoTimeZoneDateTimeFormatter))]
        public DateTimeOffset CalibrationDate { get; set; }

        /// <summary>
        /// Temperature of the device’s chassis, this is the temperature that the device will use to perform
        /// calibration actions.
        /// </summary>
        public double ChassisTemperature { get; set; }

        /// <summary>
        /// How often to microservice is to exchange network ping messages with the device.
        /// </summary>
        public int HeartbeatInterval { get; set; }

        /// <summary>
        /// Temperature of the IR Laser emitter.
        /// </summary>
        public double LaserTemperature { get; set; }
    }
}
