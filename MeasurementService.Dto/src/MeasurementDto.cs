/*
 * Measurement types. MeasurementDataDto holds device, ambient and acquisition readings plus
 * background, foreground and processed spectra. MeasurementDto extends it with Id, Version, Tag
 * and the analysis result. SpectrumDto is the shared spectrum shape: SensorSpectrumDto extends it
 * with raw data, and MeasurementWithSpectrumDto extends it with identifying fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MeasurementService.Dto
{
    /// <summary>
    /// In this enum and in ExposureMode, Unknown is member 0, so an unset field reads as Unknown.
    /// </summary>
    public enum AggregationState
    {
        Unknown,
        Liquid,
        Gas,
        Solid,
        Other
    }
    public enum ExposureMode
    {
        Unknown,
        Auto,
        Manual
    }
    /// <summary>
    /// No member is 0, so a default-initialized MeasurementType holds 0, which matches no named
    /// member. RecordObsolete sits at 1,000,000, far outside the range 1 to 6.
    /// </summary>
    public enum MeasurementType
    {
        RamanSpectrum = 1,
        Identify = 2,
        Verify = 3,
        Calibrate = 4,
        AddNewSubstance = 5,
        Screen = 6,
        RecordObsolete = 1_000_000
    }
    public enum SpectrumFormat
    {
        Jcamp,
        Csv,
        Txt
    }

    public class MeasurementDataDto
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
        /// Not nullable, so a missing time becomes DateTimeOffset.MinValue.
        /// </summary>
        public DateTimeOffset Time { get; set; }
        public double? TotScanTime { get; set; }
        public string NistPolynomial { get; set; }
        public string XnmPolynomial { get; set; }
        public SensorSpectrumDto Background { get; set; }
        public SensorSpectrumDto Foreground { get; set; }
        public SpectrumDto ProcessedSpectrum { get; set; }
        public int? SessionNo { get; set; }
        public AggregationState AggregationState { get; set; }
        public MeasurementType MeasurementType { get; set; }
        public string Notes { get; set; }
    }

    public class SpectrumDto
    {
        /// <summary>
        /// Spectrum values are carried as strings, not numbers, and peak amplitudes and peak
        /// positions are each a single string.
        /// </summary>
        public List<string> Data { get; set; }
        public string PeakAmplitudes { get; set; }
        public string PeakPositions { get; set; }
        public int? Snr { get; set; }
        public int? FluorescenceStrength { get; set; }
        public int? SignalStrength { get; set; }
    }

    public class MeasurementWithSpectrumDto : SpectrumDto
    {
        public MeasurementType MeasurementType { get; set; }
        public int? SessionNo { get; set; }
        public SpectrumDto Spectrum { get; set; }
        public DateTimeOffset Time { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string SoftwareRelease { get; set; }
    }

    public class SensorSpectrumDto : SpectrumDto
    {
        /// <summary>
        /// A list of string lists, one level deeper than the inherited Data.
        /// </summary>
        public List<List<string>> RawData { get; set; }
    }

    public class MeasurementDto : MeasurementDataDto
    {
        public string Id { get; set; }
        public int Version { get; set; }
        public string Tag { get; set; }
        public MeasurementResultDto Result { get; set; }
    }
}
