/*
 * Converts an incoming versioned image capture payload into the measurement service's capture
 * record. Most target members are looked up by dotted key path through typed getters on the
 * source. Physical quantities are requested in their base units, and explicit fallback values are
 * passed to the string and numeric getters. Members with no source in the payload are ignored
 * rather than mapped.
 */
using AutoMapper;
using DorriNo.Common.Types;
using ThreatSpectGateway.Dto;
using MeasurementService.Dto;

namespace ThreatSpectGateway.Converters
{
    /// <summary>
    /// An AutoMapper profile, so this map only takes effect once the profile is added to a mapper
    /// configuration.
    /// </summary>
    public class ThreatSpectMappingProfile : Profile
    {
        /// <summary>
        /// The map is declared in the constructor because AutoMapper collects a profile's maps when
        /// the profile is instantiated.
        /// </summary>
        public ThreatSpectMappingProfile()
        {
            #region ImageCaptureV1DtoToDto

            // Id, Version, Tag and Path are marked Ignore, so they keep their defaults, and
            // configuration validation does not report them as unmapped. Notes is the only member
            // copied directly from a source property. Keys ending in Metres, Amps and Volts are
            // read in the Base unit of Distance, Current and Potential. Keys ending in Seconds use
            // GetTimeSpanFromSeconds. ActualScanTime uses GetTimeSpan, while RequestedScanTime
            // reads Metrics.ScanTime through the seconds variant, so the two scan times are parsed
            // differently. GetString receives "" and GetInt/GetDouble receive 0 as fallbacks.
            // GetDateTime and the time span getters get no fallback argument.
            this.CreateMap<ImageCaptureV1Dto, ImageCaptureDto>()
                .ForMember(m => m.Id, o => o.Ignore())
                .ForMember(m => m.Version, o => o.Ignore())
                .ForMember(m => m.Tag, o => o.Ignore())
                .ForMember(m => m.Path, o => o.Ignore())
                .ForMember(m => m.Filename, o => o.MapFrom(s => s.GetString("Filename", "")))
                .ForMember(m => m.Notes, o => o.MapFrom(s => s.UserComments))
                .ForMember(m => m.CaptureTime, o => o.MapFrom(s => s.GetDateTime("TimeStamp")))
                .ForMember(m => m.CaptureHeight, o => o.MapFrom(s => s.GetDistance("MainDocument.CaptureDetails.ActualParameters.CaptureArea.HeightMetres", Distance.EUnit.Base)))
                .ForMember(m => m.Left, o => o.MapFrom(s => s.GetDistance("MainDocument.CaptureDetails.ActualParameters.CaptureArea.LeftMetres", Distance.EUnit.Base)))
                .ForMember(m => m.LeftOffset, o => o.MapFrom(s => s.GetDistance("MainDocument.CaptureDetails.ActualParameters.CaptureArea.LeftOffsetMetres", Distance.EUnit.Base)))
                .ForMember(m => m.Top, o => o.MapFrom(s => s.GetDistance("MainDocument.CaptureDetails.ActualParameters.CaptureArea.TopMetres", Distance.EUnit.Base)))
                .ForMember(m => m.TopOffset, o => o.MapFrom(s => s.GetDistance("MainDocument.CaptureDetails.ActualParameters.CaptureArea.TopOffsetMetres", Distance.EUnit.Base)))
                .ForMember(m => m.CaptureWidth, o => o.MapFrom(s => s.GetDistance("MainDocument.CaptureDetails.ActualParameters.CaptureArea.WidthMetres", Distance.EUnit.Base)))
                .ForMember(m => m.Current, o => o.MapFrom(s => s.GetCurrent("MainDocument.CaptureDetails.ActualParameters.CurrentAmps", Current.EUnit.Base)))
                .ForMember(m => m.FocalSpot, o => o.MapFrom(s => s.GetString("MainDocument.CaptureDetails.ActualParameters.FocalSpot", "")))
                .ForMember(m => m.IntegrationPeriod, o => o.MapFrom(s => s.GetTimeSpanFromSeconds("MainDocument.CaptureDetails.ActualParameters.IntegrationPeriodSeconds")))
                .ForMember(m => m.NoiseReduction, o => o.MapFrom(s => s.GetDouble("MainDocument.CaptureDetails.ActualParameters.NoiseReduction", default(double))))
                .ForMember(m => m.OversampleRate, o => o.MapFrom(s => s.GetInt("MainDocument.CaptureDetails.ActualParameters.OversampleRate", default(int))))
                .ForMember(m => m.Potential, o => o.MapFrom(s => s.GetPotential("MainDocument.CaptureDetails.ActualParameters.PotentialVolts", Potential.EUnit.Base)))
                .ForMember(m => m.PulseCount, o => o.MapFrom(s => s.GetInt("MainDocument.CaptureDetails.ActualParameters.PulseCount", default(int))))
                .ForMember(m => m.Resolution, o => o.MapFrom(s => s.GetDouble("MainDocument.CaptureDetails.ActualParameters.Resolution", default(double))))
                .ForMember(m => m.ActualScanTime, o => o.MapFrom(s => s.GetTimeSpan("MainDocument.CaptureDetails.ActualParameters.ScanTime")))
                .ForMember(m => m.ShotTime, o => o.MapFrom(s => s.GetTimeSpanFromSeconds("MainDocument.CaptureDetails.ActualParameters.ShotTimeSeconds")))
                .ForMember(m => m.VerticalPixels, o => o.MapFrom(s => s.GetInt("MainDocument.CaptureDetails.Metrics.ImageHeightPixels", default(int))))
                .ForMember(m => m.HorizontalPixels, o => o.MapFrom(s => s.GetInt("MainDocument.CaptureDetails.Metrics.ImageWidthPixels", default(int))))
                .ForMember(m => m.PixelHeight, o => o.MapFrom(s => s.GetDistance("MainDocument.CaptureDetails.Metrics.PixelSize.HeightMetres", Distance.EUnit.Base)))
                .ForMember(m => m.PixelWidth, o => o.MapFrom(s => s.GetDistance("MainDocument.CaptureDetails.Metrics.PixelSize.WidthMetres", Distance.EUnit.Base)))
                .ForMember(m => m.RequestedScanTime, o => o.MapFrom(s => s.GetTimeSpanFromSeconds("MainDocument.CaptureDetails.Metrics.ScanTime")));


            #endregion ImageCaptureV1DtoToDto
        }
    }
}
