using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NorviVia.Dto.Indicator;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Represents the data of a measurement.
    /// </summary>
    public class MeasurementV1Dto
    {
        /// <summary>
        /// Measurement context.
        /// </summary>
        public MeasurementContextV1Dto Context { get; set; }

        /// <summary>
        /// Chemical info of the measurement entry.
        /// </summary>
        public MeasurementCompoundInfoV1Dto EntryCompoundInfo { get; set; }

        /// <summary>
        /// List of configurations that this entry was created for, obsolete?
        /// </summary>
        public List<object> EntryConfigIdList { get; set; }

        /// <summary>
        /// The identifier for this measurement.
        /// </summary>
        public string EntryId { get; set; }

        /// <summary>
        /// Version of this entry, currently not in use.
        /// </summary>
        public int EntryVersion { get; set; }

        /// <summary>
        /// Type of spectrum SERS, RAMAN or UNKNOWN, currently not in use.
        /// </summary>
        public SpectrumTypeV1 EntrySpectrumType { get; set; }

        /// <summary>
        /// Structure version of this database entry, currently not in use.
        /// </summary>
        public int EntryStructVersion { get; set; }

        /// <summary>
        /// Result of performing the measurement.
        /// </summary>
        public MeasurementResultV1Dto Result { get; set; }

        /// <summary>
        /// Sensor from where the data came. MacAddress obsolete?
        /// </summary>
        public SensorV1Dto Sensor { get; set; }

        /// <summary>
        /// The spectra.
        /// </summary>
        public SpectraV1Dto Spectra { get; set; }
    }

    /// <summary>
    /// Context of the measurement.
    /// </summary>
    public class MeasurementContextV1Dto
    {
        /// <summary>
        /// Calibration temperature.
        /// </summary>
        public object EntryCTemp { get; set; }
        
        /// <summary>
        /// Spectral resolution in Wavenumbers.
        /// </summary>
        public double? EntryCm1Resolution { get; set; }

        /// <summary>
        /// Geo location of the sensor, currently not in use.
        /// </summary>
        public string EntryGeolocation { get; set; }

        /// <summary>
        /// The identifier of the instrument (indicator) that performed the measurement.
        /// </summary>
        public string EntryInstrumentId { get; set; }

        /// <summary>
        /// Barometric pressure measured by the instrument.
        /// </summary>
        public double? EntryKpaPressure { get; set; }

        /// <summary>
        /// The wavelength of the laser.
        /// </summary>
        public double? EntryLaserWavelength { get; set; }

        /// <summary>
        /// User written location of the sensor.
        /// </summary>
        public string EntryLocation { get; set; }

        /// <summary>
        /// Laser output power in mW.
        /// </summary>
        public double? EntryMwLaserPower { get; set; }

        /// <summary>
        /// Spectral resolution in nm.
        /// </summary>
        public double? EntryNmResolution { get; set; }

        /// <summary>
        /// How many scans the spectrom contains.
        /// </summary>
        public int? EntryNoScans { get; set; }

        /// <summary>
        /// Exposure mode.
        /// </summary>
        public ExposureModeV1 EntryExposureMode { get; set; }

        /// <summary>
        /// Relative humidity.
        /// </summary>
        public double? EntryRHumidity { get; set; }

        /// <summary>
        /// The user that performed the measurements.
        /// </summary>
        public string EntrySpectroscopist { get; set; }

        /// <summary>
        /// Time of measurement.
        /// </summary>
        public MeasurementTimeV1Dto EntryTime { get; set; }

        /// <summary>
        /// Total accumulated exposure time.
        /// </summary>
        public double? EntryTotScanTime { get; set; }
    }

    /// <summary>
    /// Time information of measurement.
    /// </summary>
    public class MeasurementTimeV1Dto
    {
        /// <summary>
        /// Local time.
        /// </summary>
        public DateTime EntryTimeLocal { get; set; }

        /// <summary>
        /// UTC time of measurement.
        /// </summary>
        public DateTime EntryTimeUtc { get; set; }
    }

    /// <summary>
    /// Represents a the metadata of a measured entry.
    /// </summary>
    public class MeasurementCompoundInfoV1Dto
    {
        /// <summary>
        /// Actions identifiers.
        /// </summary>
        public List<string> EntryActionIdList { get; set; }

        /// <summary>
        /// Aggregation state of substance.
        /// </summary>
        public AggregationState? EntryAggregationState { get; set; }

        /// <summary>
        /// List of CAS numbers.
        /// </summary>
        public List<string> EntryCasList { get; set; }

        /// <summary>
        /// List of subject categories.
        /// </summary>
        public List<string> EntryCategoryList { get; set; }

        /// <summary>
        /// Name of substance.
        /// </summary>
        public string EntryName { get; set; }
        
        /// <summary>
        /// Notes on substance.
        /// </summary>
        public string EntryNotes { get; set; }
        
        /// <summary>
        /// List of reference URIs.
        /// </summary>
        public List<string> EntryReferenceUriList { get; set; }
        
        /// <summary>
        /// User defined type of the substance, currently not in use.
        /// </summary>
        public string EntryRegulatoryType { get; set; }
        
        /// <summary>
        /// List of colloquial names for the substance.
        /// </summary>
        public List<string> EntrySynonymList { get; set; }
    }

    /// <summary>
    /// Represents the result of identifying a sample.
    /// </summary>
    public class MeasurementResultV1Dto
    {
        /// <summary>
        /// Result of adding a substance.
        /// </summary>
        public AddSubstanceV1Dto AddSubstance { get; set; }

        /// <summary>
        /// Result of calibrating a measurement.
        /// </summary>
        public CalibrateV1Dto Calibrate { get; set; }

        /// <summary>
        /// Result of screening a substance.
        /// </summary>
        public ScreenV1Dto Screen { get; set; }

        /// <summary>
        /// Result of verifying a substance
        /// </summary>
        public VerifyV1Dto Verify { get; set; }

        /// <summary>
        /// Result of identifying the measured substance.
        /// </summary>
        public IdentifyV1Dto Identify { get; set; }

        /// <summary>
        /// Id range, obsolete.
        /// </summary>
        public MeasurementResultIdRangeV1Dto IdRange { get; set; }

        /// <summary>
        /// Error code of the indicator when the measurement was taken.
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// The system release of the indicator when the measurement was taken.
        /// </summary>
        public string SoftwareRelease { get; set; }

        /// <summary>
        /// Status of the measurement.
        /// </summary>
        public MeasurementResultStatusV1Dto Status { get; set; }

        /// <summary>
        /// Set to the empty list.
        /// </summary>
        public List<string> SpectraDbIdList { get; set; }
    }

    /// <summary>
    /// Id range, obsolete?
    /// </summary>
    public class MeasurementResultIdRangeV1Dto
    {
        /// <summary>
        /// Minimum value in ID range.
        /// </summary>
        public int Min { get; set; }
        
        /// <summary>
        /// Maximum value in ID range.
        /// </summary>
        public int Max { get; set; }
    }

    /// <summary>
    /// Information about added substance.
    /// </summary>
    public class AddSubstanceV1Dto
    {
        /// <summary>
        /// Database where substance was added.
        /// </summary>
        public LocalLibraryStatusV1Dto LocalLibraryStatus { get; set; }
    }

    /// <summary>
    /// Information about the database.
    /// </summary>
    public class LocalLibraryStatusV1Dto
    {
        /// <summary>
        /// Version of the database.
        /// </summary>
        public string LibraryId { get; set; }

        /// <summary>
        /// Title of the database.
        /// </summary>
        public string LibraryTitle { get; set; }
    }

    /// <summary>
    /// Represents the calibration result of a measurement.
    /// </summary>
    public class CalibrateV1Dto
    {
        /// <summary>
        /// The decision word of the calibration.
        /// </summary>
        public CalibrateDecisionV1 CalibrateDecision { get; set; }

        /// <summary>
        /// Reference peaks, obsolete
        /// </summary>
        public string CalibrateReferencePeaks { get; set; }

        /// <summary>
        /// Calibration target, obsolete
        /// </summary>
        public double CalibrationTarget { get; set; }

        /// <summary>
        /// List of matches in the spectral db.
        /// </summary>
        public List<List<MeasurementResultMatchV1Dto>> Matches { get; set; }

        /// <summary>
        /// The calibration of the sensor when the measurement was taken.
        /// </summary>
        public CalibrationV1Dto CurrentCalibration { get; set; }

        /// <summary>
        /// The new calibration the sensor was set to.
        /// </summary>
        public CalibrationV1Dto NewCalibration { get; set; }
    }

    /// <summary>
    /// Represents a calibration.
    /// </summary>
    public class CalibrationV1Dto
    {
        /// <summary>
        /// The reference peaks, obsolete?
        /// </summary>
        public string EstimatedReferencePeaks { get; set; }

        /// <summary>
        /// Laser light wavelength.
        /// </summary>
        public double LaserWavelength { get; set; }

        /// <summary>
        /// Calibration score, only valid if status = OK, obsolete?
        /// </summary>
        public int Score { get; set; }
    }

    /// <summary>
    /// Represents the result of screening a substance.
    /// </summary>
    public class ScreenV1Dto
    {
        /// <summary>
        /// List of matches in the spectral db.
        /// </summary>
        public List<List<MeasurementResultMatchV1Dto>> Matches { get; set; }

        /// <summary>
        /// Screen pass limit.
        /// </summary>
        public double ScreenPassLimit { get; set; }

        /// <summary>
        /// The screen type, probably obsolete.
        /// </summary>
        public List<string> ScreenType { get; set; }

        /// <summary>
        /// Selected solution, always 0.
        /// </summary>
        public int SelectedSolution { get; set; }
    }

    /// <summary>
    /// Represents the result of screening a substance.
    /// </summary>
    public class VerifyV1Dto
    {
        /// <summary>
        /// List of matches in the spectral db. The first element contains the references of the known parent
        /// substance, and the second contains the matches of the mixture.
        /// </summary>
        public List<List<MeasurementResultMatchV1Dto>> Matches { get; set; }

        /// <summary>
        /// Verify target.
        /// </summary>
        public double VerifyTarget { get; set; }
    }

    /// <summary>
    /// Represents identification information about a substance.
    /// </summary>
    public class IdentifyV1Dto
    {
        /// <summary>
        /// The mixture compound limit.
        /// </summary>
        public double MixtureCompoundLimit { get; set; }

        /// <summary>
        /// The solution of identifying a mixture compound, can be empty.
        /// </summary>
        public IdentifyMixtureCompoundSolutionV1Dto MixtureCompoundSolution { get; set; }

        /// <summary>
        /// The single compound limit.
        /// </summary>
        public double SingleCompoundLimit { get; set; }

        /// <summary>
        /// The solution of identifying a single compound.
        /// </summary>
        public IdentifySingleCompoundSolutionV1Dto SingleCompoundSolution { get; set; }
    }

    /// <summary>
    /// The solution of identifying a single compound.
    /// </summary>
    public class IdentifySingleCompoundSolutionV1Dto
    {
        /// <summary>
        /// The matches of the single compound identification, can be empty if no match was found.
        /// </summary>
        public List<List<MeasurementResultMatchV1Dto>> Matches { get; set; }

        /// <summary>
        /// Selected solution, always 0.
        /// </summary>
        public int SelectedSolution { get; set; }

        /// <summary>
        /// The single compound scores. Can be empty if no match was found.
        /// </summary>
        public List<int> SingleScore { get; set; }
    }

    /// <summary>
    ///  The solution of identifying a mixture compound, can be empty.
    /// </summary>
    public class IdentifyMixtureCompoundSolutionV1Dto
    {
        /// <summary>
        /// The matches of the mixture compound identification, can be empty if no match was found.
        /// </summary>
        public List<List<MeasurementResultMatchV1Dto>> Matches { get; set; }

        /// <summary>
        /// The mixture compound scores. Can be empty if no match was found.
        /// </summary>
        public List<int> MixturesScore { get; set; }

        /// <summary>
        /// Obsolete.
        /// </summary>
        public List<MinifiedSpectrumV1Dto> MixturesSolutionSpectrum { get; set; }

        /// <summary>
        /// Selected solution.
        /// </summary>
        public int SelectedSolution { get; set; }
    }

    /// <summary>
    /// Represents a match.
    /// </summary>
    public class MeasurementResultMatchV1Dto
    {
        /// <summary>
        /// Action identifier of the match.
        /// </summary>
        public List<string> EntryReferenceActionIdList { get; set; }

        /// <summary>
        /// CAS of the matched substance.
        /// </summary>
        public List<string> EntryReferenceCasList { get; set; }

        /// <summary>
        /// The name of the matched substance.
        /// </summary>
        public string EntryReferenceName { get; set; }

        /// <summary>
        /// Obsolete.
        /// </summary>
        public MinifiedSpectrumV1Dto EntryReferenceSpectrum { get; set; }

        /// <summary>
        /// The identifier of the matched spectrum.
        /// </summary>
        public string EntryReferenceSpectrumId { get; set; }

        /// <summary>
        /// The identifier of the database where the match was found.
        /// </summary>
        public string EntrySpectrumLibraryId { get; set; }

        /// <summary>
        /// The version of the spectral db where the match was found.
        /// </summary>
        public int EntrySpectrumLibraryVersion { get; set; }

        /// <summary>
        /// Mixture compound coefficient.
        /// </summary>
        public double MixtureCoefficient { get; set; }

        /// <summary>
        /// Match score. [0, 100]
        /// </summary>
        public int? Score { get; set; }
    }

    /// <summary>
    /// Represents the result of performing a measurement.
    /// </summary>
    public class MeasurementResultStatusV1Dto
    {
        /// <summary>
        /// The result of the measurement.
        /// </summary>
        public ResultId? Id { get; set; }

        /// <summary>
        /// The result shift, payload?
        /// </summary>
        public ResultShift? Shift { get; set; }

        /// <summary>
        /// Additional information attached to the result. Example:
        /// {"AbortStatusCode":"SCAN_SATURATED","AttemptedGains":{"BaselineCorrectionBefore":0.0,"Backscatter":1.5,
        /// "AdcGainTarget":75.26999999999998,"AdcGainBg":1.0,"AdcGainFg":84.54274575478448},
        /// "OffsetSubtraction":27687.5}
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// Represents a spectral db entry.
    /// </summary>
    public class SensorV1Dto
    {
        /// <summary>
        /// The background spectrum triads wavelength-intensity-raw
        /// </summary>
        public List<List<string>> Background { get; set; }

        /// <summary>
        /// The foreground spectrum triads wavelength-intensity-raw
        /// </summary>
        public List<List<string>> Foreground { get; set; }

        /// <summary>
        /// The session number of the measurement, payload?
        /// </summary>
        public int SessionNumber { get; set; }

        /// <summary>
        /// The polynomial used to translate nm to Raman shift.
        /// </summary>
        [JsonProperty(PropertyName = "nist_polynomial")]
        public string NistPolynomial { get; set; }

        /// <summary>
        /// The polynomial used to translate nm to intensity.
        /// </summary>
        [JsonProperty(PropertyName = "xnm_polynomial")]
        public string XnmPolynomial { get; set; }
    }

    /// <summary>
    /// The measurements triad data.
    /// </summary>
    public class SpectraV1Dto
    {
        /// <summary>
        /// Background.
        /// </summary>
        public List<SpectrumV1Dto> Background { get; set; }

        /// <summary>
        /// Foreground.
        /// </summary>
        public List<SpectrumV1Dto> Foreground { get; set; }

        /// <summary>
        /// Processed (synthetic) spectrum.
        /// </summary>
        public List<SpectrumV1Dto> ProcessedSpectrum { get; set; }

        /// <summary>
        /// Session number.
        /// </summary>
        public int? SessionNumber { get; set; }
    }

    /// <summary>
    /// The triad spectrum.
    /// </summary>
    public class SpectrumV1Dto
    {
        /// <summary>
        /// The intensity-shift-raw triads.
        /// </summary>
        public List<string> Data { get; set; }

        /// <summary>
        /// The peak amplitudes of the spectrum.
        /// </summary>
        public string PeakAmplitudes { get; set; }

        /// <summary>
        /// The peak positions of the spectrum
        /// </summary>
        public string PeakPositions { get; set; }

        /// <summary>
        /// Obsolete?
        /// </summary>
        public SpectrumQualityV1Dto SpectrumQuality { get; set; }
    }

    /// <summary>
    /// Minified spectrum.
    /// </summary>
    public class MinifiedSpectrumV1Dto
    {
        /// <summary>
        /// The intensity-shift-raw triads.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// The peak amplitudes of the spectrum.
        /// </summary>
        public string PeakAmplitudes { get; set; }

        /// <summary>
        /// The peak positions of the spectrum
        /// </summary>
        public string PeakPositions { get; set; }
    }

    /// <summary>
    /// Spectrum quality metrics, obsolete.
    /// </summary>
    public class SpectrumQualityV1Dto
    {
        /// <summary>
        /// Background noise level, can be &lt; 0.
        /// </summary>
        public int FluorescenceStrength { get; set; }

        /// <summary>
        /// Signal level.
        /// </summary>
        public int SignalStrength { get; set; }

        /// <summary>
        /// Signal-to-noise ratio, can be &lt; 0.
        /// </summary>
        public int Snr { get; set; }
    }
}
