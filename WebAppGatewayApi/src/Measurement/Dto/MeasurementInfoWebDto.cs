/*
 * Summary row for one measurement, mapped by name from the service's MeasurementInfoDto, except
 * for Quality.
 */
using System;
using MeasurementService.Dto;
using Newtonsoft.Json;
using WebAppGatewayApi.Converters;

namespace WebAppGatewayApi.Measurement.Dto
{
    public class MeasurementInfoWebDto
    {
        public int SessionNo { get; set; }
        public string Id { get; set; }
        public string Version { get; set; }
        public MeasurementType MeasurementType { get; set; }
        public string DeviceId { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string Geolocation { get; set; }
        public string Location { get; set; }
        public string Spectroscopist { get; set; }
        [JsonConverter(typeof (NoTimeZoneDateTimeFormatter))]
        public DateTimeOffset Time { get; set; }
        public string Tag { get; set; }
        /// <summary>
        /// Computed by the mapping profile from SignalStrength and capped at 1.0. A signal strength
        /// of 30 gives 0.54.
        /// </summary>
        public double Quality { get; set; }
    }
}
