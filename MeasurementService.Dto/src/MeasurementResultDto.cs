/*
 * Analysis result types. MeasurementResultDto holds the status, the matches, the screen and
 * identify settings, and an optional calibration outcome. Each MeasurementResultMatchDto points to
 * a library item by item id, library id and library version.
 * MeasurementResultMatchWithLibraryItemDto embeds the LibraryItemDto instead, and
 * MeasurementDetailsDto gathers the measurement, its points and these resolved matches.
 */
using System.Collections.Generic;

namespace MeasurementService.Dto
{
    public enum ResultId
    {
        Unknown = 0,
        NoMatch = 1,  // match but failed thresholds
        NegativeMatch = 2, // match with dip
        PositiveMatch = 3, // match with peak
        Failed = 4, // background peak harsher thresholds
        SingleMatch = 5,
        MixMatch = 6,
        Ok = 7
    }

    /// <summary>
    /// Only Unknown has an explicit value; None, Positive and Negative count on to 1, 2 and 3.
    /// </summary>
    public enum ResultShift
    {
        Unknown = 0,
        None,
        Positive,
        Negative
    }

    /// <summary>
    /// Unknown is 0, so it is the value of an unset field.
    /// </summary>
    public enum CalibrateDecision
    {
        Unknown,
        OldCalibration,
        NewCalibration
    }

    public class MeasurementResultDto
    {
        public int IdRangeMin { get; set; }
        public int IdRangeMax { get; set; }
        public List<string> LibraryIdList { get; set; }
        /// <summary>
        /// Reads as ResultId.Unknown (0) when unset.
        /// </summary>
        public ResultId StatusId { get; set; }
        public string StatusText { get; set; }
        public ResultShift StatusShift { get; set; }
        public List<MeasurementResultMatchDto> ResultMatches { get; set; }
        /// <summary>
        /// Nullable int, so it holds null when no selected solution is given.
        /// </summary>
        public int? ResultSelectedSolution { get; set; }
        public string LocalLibraryId { get; set; }
        public string LocalLibraryTitle { get; set; }
        public double? ScreenPassLimit { get; set; }
        public List<string> ScreenType { get; set; }
        public SpectrumDto ScreenMixturesSpectrum { get; set; }
        public bool IsMixture { get; set; }
        public List<int> IdentifyScore { get; set; }
        public double? IdentifySingleCompoundLimit { get; set; }
        public double? IdentifyMixtureCompoundLimit { get; set; }
        public double? VerifyTarget { get; set; }
        public CalibrateDto Calibrate { get; set; }
        public int ErrorCode { get; set; }
        public string SoftwareRelease { get; set; }
    }

    public class CalibrateDto
    {
        /// <summary>
        /// Current and new calibration values sit side by side as wavelength, reference peaks and
        /// score; the decision's members name the old or the new calibration.
        /// </summary>
        public CalibrateDecision CalibrateDecision { get; set; }
        public double CalibrationTarget { get; set; }
        public string CalibrateReferencePeaks { get; set; }
        public double CurrentCalibrationLaserWavelength { get; set; }
        public string CurrentCalibrationReferencePeaks { get; set; }
        public int CurrentCalibrationScore { get; set; }
        public double NewCalibrationLaserWavelength { get; set; }
        public string NewCalibrationReferencePeaks { get; set; }
        public int NewCalibrationScore { get; set; }
    }

    public class MeasurementResultMatchDto
    {
        public string LibraryItemId { get; set; }
        public string LibraryId { get; set; }
        public int LibraryVersion { get; set; }
        public SpectrumDto ReferenceSpectrum { get; set; }
        public int? Score { get; set; }
        public double? MixtureCoefficient { get; set; }
    }

    public class MeasurementResultMatchWithLibraryItemDto
    {
        /// <summary>
        /// Replaces the three id fields of MeasurementResultMatchDto with the full item and carries
        /// no reference spectrum.
        /// </summary>
        public LibraryItemDto LibraryItem { get; set; }
        public int? Score { get; set; }
        public double? MixtureCoefficient { get; set; }
    }

    public class MeasurementDetailsDto
    {
        public MeasurementDto MeasurementData { get; set; }
        public IList<PointDto> Points { get; set; }
        public IList<MeasurementResultMatchWithLibraryItemDto> Matches { get; set; }
        /// <summary>
        /// A list of point lists, unlike the flat Points and MixturePoints.
        /// </summary>
        public IList<IList<PointDto>> MatchPoints { get; set; }
        public IList<PointDto> MixturePoints { get; set; }
        public string DefaultMatchLibraryItemId { get; set; }
    }
}
