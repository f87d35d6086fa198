/*
 * Acquisition settings and context for one measurement as exchanged with web clients. Its nullable
 * numbers may be absent. It is the base of MeasurementWebDto and maps in both directions with the
 * service's MeasurementDataDto; when mapping from the web, the five service-only members are
 * ignored.
 */
using System;
using MeasurementService.Dto;
using Newtonsoft.Json;
using WebAppGatewayApi.Converters;

namespace WebAppGatewayApi.Measurement.Dto
{
    public class MeasurementDataWebDto
    {
        public string DeviceId { get; set; }
        public string DeviceSerialNumber { get; set; }
        public double? CTemp { get; set; }
        public double? Cm1Resolution { get; set; }
        public string Geolocation { get; set; }
        public double? KpaPressure { get; set; }
        public double? LaserWavelength { get; set; }
        public string Location { get; set; }
        public double? MwLaserPower { get; set; }
        public double? NmResolution { get; set; }
        public int? NoScans { get; set; }
        public ExposureMode ExposureMode { get; set; }
        public double? RHumidity { get; set; }
        public string Spectroscopist { get; set; }
        /// <summary>
        /// Time is serialized through NoTimeZoneDateTimeFormatter instead of Json.NET's default
        /// DateTimeOffset handling.
        /// </summary>
        [JsonConverter(typeof (NoTimeZoneDateTimeFormatter))]
        public DateTimeOffset Time { get; set; }
        public double? TotScanTime { get; set; }
        public int? SessionNo { get; set; }
        public AggregationState AggregationState { get; set; }
        public MeasurementType MeasurementType { get; set; }
        public string Notes { get; set; }
    }
}
