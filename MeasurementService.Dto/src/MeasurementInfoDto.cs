/*
 * Flat summary row for a measurement.
 */
using System;

namespace MeasurementService.Dto
{
    public class MeasurementInfoDto
    {
        /// <summary>
        /// SessionNo and SignalStrength are not nullable, so missing values become 0, unlike the
        /// nullable SessionNo and SignalStrength elsewhere.
        /// </summary>
        public int SessionNo { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// Version is a string here, while MeasurementDto.Version is an int.
        /// </summary>
        public string Version { get; set; }
        public MeasurementType MeasurementType { get; set; }
        public string DeviceId { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string Geolocation { get; set; }
        public string Location { get; set; }
        public string Spectroscopist { get; set; }
        public DateTimeOffset Time { get; set; }
        public string Tag { get; set; }
        public int SignalStrength { get; set; }
    }
}
