/*
 * Carries a measurement result to web clients as a settable property bag. Status, matches,
 * spectrum and calibration are held in their own DTO types, so a change to any of those types also
 * changes the shape of this result.
 */
using System.Collections.Generic;
using MeasurementService.Dto;

namespace WebAppGatewayApi.Measurement.Dto
{
    public class MeasurementResultWebDto
    {
        public int IdRangeMin { get; set; }
        public int IdRangeMax { get; set; }
        public List<string> LibraryIdList { get; set; }
        public ResultId StatusId { get; set; }
        public string StatusText { get; set; }
        public ResultShift StatusShift { get; set; }
        public List<MeasurementResultMatchDto> ResultMatches { get; set; }
        public int? ResultSelectedSolution { get; set; }
        public string LocalLibraryId { get; set; }
        public string LocalLibraryTitle { get; set; }
        public double? ScreenPassLimit { get; set; }
        /// <summary>
        /// Unlike the nullable limits around it, this is a plain byte, so an unset screen type
        /// reads as 0 and cannot be told apart from an explicit 0.
        /// </summary>
        public byte ScreenType { get; set; }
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
}
