using System;
using Newtonsoft.Json;
using RalvoRix.Dto;
using WebAppGatewayApi.Converters;

namespace WebAppGatewayApi.Indicators.Dto
{
    /// <summary>
    /// Browser form of IndicatorInfoDto, filled by AutoMapper by matching names; a property without
    /// a same-named source fails the startup mapping assertion.
    /// </summary>
    public class IndicatorInfoWebDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public string IndicatorId { set; get; }

        /// <summary>
        /// Unique identifier used by the FieldBackDevices portal
        /// </summary>
        public string SerialNumber { set; get; }

        /// <summary>
        /// Unique identifier asigned by user.
        /// </summary>
        public string Tag { set; get; }

        /// <summary>
        /// Properly formatted info used for contacting the owner / location responsible for the indicator.
        /// </summary>
        public string ContactInfo { get; set; }

        /// <summary>
        /// Last time the device was calibrated.
        /// </summary>
        [JsonConverter(typeof(NoTimeZoneDateTimeFormatter))]
        public DateTimeOffset? CalibrationDate { set; get; }

        /// <summary>
        /// IsOnline, Heartbeat and PairingStatus are copied from the service DTO, with Heartbeat
        /// and PairingStatus kept as service types.
        /// </summary>
        public bool IsOnline { get; set; }

        public HeartbeatDto Heartbeat { get; set; }

        public PairingStatus PairingStatus { get; set; }
    }
}
