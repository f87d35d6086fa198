/*
 * Filled by ToMesaurementWithAllSpectraModel with measurement metadata and all spectra. SessionNo
 * and LaserWavelength are nullable, and Polynomial holds the measurement's XnmPolynomial.
 */
using System;
using MeasurementService.Dto;

namespace WebAppGatewayApi.Dto
{
    public class MeasurementWithAllSpectraDto
    {
        public AllSpectraDto AllSpectra { get; set; }
        public MeasurementType MeasurementType { get; set; }
        public int? SessionNo { get; set; }
        public double? LaserWavelength { get; set; }
        public string Polynomial { get; set; }
        public DateTimeOffset Time { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string SoftwareRelease { get; set; }
    }
}
