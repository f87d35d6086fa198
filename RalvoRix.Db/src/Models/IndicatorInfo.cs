using System;
using RalvoRix.Db.Data;

namespace RalvoRix.Db.Models
{
    /// <summary>
    /// An indicator and its current state
    /// <see cref="Services.Common.Models.IndicatorInfo"/>
    /// </summary>
    public class IndicatorInfo
    {
        /// <inheritdoc cref="Indicator.IndicatorId"/>
        public string IndicatorId { get; set; }

        /// <summary>
        /// Using OEM serial number if available, otherwise the indicator serial number
        /// Derived from <see cref="Indicator.SerialNumber"/> and <see cref="Indicator.OemSerialNumber"/>`.
        /// Integrators may set <see cref="Indicator.OemSerialNumber"/> to be consistent with their internal database(s).
        /// If indicators aren't configured with an OEM serial number, then uses <see cref="Indicator.SerialNumber"/>.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <inheritdoc cref="Indicator.Tag"/>
        public string Tag { get; set; }

        /// <inheritdoc cref="Indicator.ContactInfo"/>
        public string ContactInfo { get; set; }

        /// <summary>
        /// Indicator is 'online' if last contact (<see cref="Heartbeat.ServerTimestamp" />) is within <see cref="ServiceSettings.OnlineTimespanSeconds" /> from now
        /// </summary>
        public bool IsOnline { get; set; }

        /// <inheritdoc cref="Indicator.Heartbeat"/>
        public Heartbeat Heartbeat { get; set; }
        /// <summary>
        /// Factory set pairing status that indicates whether the indicator has reached a compliant state that allows it to be paired to in the field.
        /// </summary>
        public PairingStatus PairingStatus { get; set; }
        /// <summary>
        /// date the indicator was calibrated or has been compared
        /// retrieved from <see cref="DeviceInfo" /> for <see cref="IndicatorId"/>
        /// </summary>
        public DateTimeOffset? CalibrationDate { get; set; }
    }
}
