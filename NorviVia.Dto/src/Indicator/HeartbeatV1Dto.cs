using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;

namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// Represents the data sent from an indicator.
    /// </summary>
    public class HeartbeatV1Dto
    {
        /// <summary>
        /// Paired dorrino server identifier, null if no pairing.
        /// </summary>
        public string PairedServerId { get; set; }

        /// <summary>
        /// Indicator identifier. Example: "533fa078d03786d0b5944b2cb953f523".
        /// </summary>
        [Required]
        public string IndicatorId { get; set; }

        /// <summary>
        /// SerialNumber that can be set from within the STX1600 application (maximum 16-bytes).
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// This set string of max 48 bytes is set to 0 by default, but can be changed by jalmetix privileged
        /// STX1600 application service.
        /// </summary>
        public string OemSerialNumber { get; set; }

        /// <summary>
        /// Unique model name of instrument. Example: "100 INDICATOR"
        /// </summary>
        [Required]
        public string ModelName { get; set; }

        /// <summary>
        /// Product type. Example: "Raman"
        /// </summary>
        public string ProductType { get; set; }

        /// <summary>
        /// The date and time with time zone offset. Example: "2018-04-25T10:35:00.4180000+02:00".
        /// </summary>
        [Required]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// The identifier of the current user logged in to the indicator. Null if noone is logged in, for example
        /// Example: "5d942a6e-cac3-469d-8c70-293234eab6f7".
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Firmware version. SOM firmware version.
        /// </summary>
        [Required]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Software version. Current PARS release as defined by the version field in concat.rc.
        /// </summary>
        [Required]
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// The indicator status. Example: "ON".
        /// </summary>
        public IndicatorStatusV1 Status { get; set; }

        /// Set by SomService when factory reset is requested, cleared when read by TouchService on boot.
        public bool FactoryResetPerformed { get; set; }

        /// <summary>
        /// Ip address of the indicator.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Mac address of the indicator.
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// The heartbeat interval in seconds.
        /// </summary>
        public int HeartbeatInterval { get; set; }
    }
}
