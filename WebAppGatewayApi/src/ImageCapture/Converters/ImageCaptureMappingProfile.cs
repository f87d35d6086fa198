/*
 * Converts image capture records in both directions between the service DTO, which holds
 * unit-bearing quantities and TimeSpans, and the web DTO, which holds plain nullable doubles in
 * the unit each member name states. Mapping from web to service cannot rebuild every member from
 * the web DTO alone. Callers must therefore pass the original service ImageCaptureDto in the
 * mapping options Items under the key "org". Path, Filename, FocalSpot, ActualScanTime and
 * RequestedScanTime are copied from that original.
 */
using AutoMapper;
using DorriNo.Common.Types;
using MeasurementService.Dto;
using System;
using System.Collections.Generic;
using WebAppGatewayApi.ImageCapture.Dto;

namespace WebAppGatewayApi.ImageCapture.Converters
{
    public class ImageCaptureMappingProfile : Profile
    {
        /// <summary>
        /// Both maps are registered when AutoMapper loads the profile; any member not named here
        /// falls back to AutoMapper's convention matching.
        /// </summary>
        public ImageCaptureMappingProfile()
        {
            // A null source quantity stays null through the ?. calls rather than throwing.
            // ContentType is set to "image/png" whatever the source holds. TimeSpans become
            // doubles in the named unit, so an IntegrationPeriod of 1.5 seconds gives 1500
            // milliseconds.
            CreateMap<ImageCaptureDto, ImageCaptureWebDto>()
                .ForMember(m => m.ContentType, o => o.MapFrom(s => "image/png"))
                .ForMember(m => m.CaptureHeightMillimetres, o => o.MapFrom((s, d) => s.CaptureHeight?.In(Distance.EUnit.Milli)))
                .ForMember(m => m.CaptureWidthMillimetres, o => o.MapFrom((s, d) => s.CaptureWidth?.In(Distance.EUnit.Milli)))
                .ForMember(m => m.CurrentMilliamps, o => o.MapFrom((s, d) => s.Current?.In(Current.EUnit.Milli)))
                .ForMember(m => m.LeftMetres, o => o.MapFrom((s, d) => s.Left?.In(Distance.EUnit.Base)))
                .ForMember(m => m.TopMetres, o => o.MapFrom((s, d) => s.Top?.In(Distance.EUnit.Base)))
                .ForMember(m => m.LeftOffsetMetres, o => o.MapFrom((s, d) => s.LeftOffset?.In(Distance.EUnit.Base)))
                .ForMember(m => m.TopOffsetMetres, o => o.MapFrom((s, d) => s.TopOffset?.In(Distance.EUnit.Base)))
                .ForMember(m => m.PixelHeightMillimetres, o => o.MapFrom((s, d) => s.PixelHeight?.In(Distance.EUnit.Milli)))
                .ForMember(m => m.PixelWidthMillimetres, o => o.MapFrom((s, d) => s.PixelWidth?.In(Distance.EUnit.Milli)))
                .ForMember(m => m.PotentialKilovolts, o => o.MapFrom((s, d) => s.Potential?.In(Potential.EUnit.Kilo)))
                .ForMember(m => m.IntegrationPeriodMilliseconds, o => o.MapFrom(s => s.IntegrationPeriod.HasValue ? (double?)s.IntegrationPeriod.Value.TotalMilliseconds : null))
                .ForMember(m => m.ShotTimeSeconds, o => o.MapFrom(s => s.ShotTime.HasValue ? (double?)s.ShotTime.Value.TotalSeconds : null))
            ;

            // Each number is wrapped back into a quantity in the same unit the forward map used,
            // so values keep their scale in a round trip. The five members the web DTO lacks are
            // taken from the "org" item, so web input cannot change them.
            CreateMap<ImageCaptureWebDto, ImageCaptureDto>()
                .ForMember(m => m.CaptureHeight, o => o.MapFrom(s => s.CaptureHeightMillimetres.As(Distance.EUnit.Milli)))
                .ForMember(m => m.Left, o => o.MapFrom(s => s.LeftMetres.As(Distance.EUnit.Base)))
                .ForMember(m => m.LeftOffset, o => o.MapFrom(s => s.LeftOffsetMetres.As(Distance.EUnit.Base)))
                .ForMember(m => m.Top, o => o.MapFrom(s => s.TopMetres.As(Distance.EUnit.Base)))
                .ForMember(m => m.TopOffset, o => o.MapFrom(s => s.TopOffsetMetres.As(Distance.EUnit.Base)))
                .ForMember(m => m.CaptureWidth, o => o.MapFrom(s => s.CaptureWidthMillimetres.As(Distance.EUnit.Milli)))
                .ForMember(m => m.Current, o => o.MapFrom(s => s.CurrentMilliamps.As(Current.EUnit.Milli)))
                .ForMember(m => m.Potential, o => o.MapFrom(s => s.PotentialKilovolts.As(Potential.EUnit.Kilo)))
                .ForMember(m => m.PixelHeight, o => o.MapFrom(s => s.PixelHeightMillimetres.As(Distance.EUnit.Milli)))
                .ForMember(m => m.PixelWidth, o => o.MapFrom(s => s.PixelWidthMillimetres.As(Distance.EUnit.Milli)))
                .ForMember(m => m.IntegrationPeriod, o => o.MapFrom(s => s.IntegrationPeriodMilliseconds.HasValue ? (TimeSpan?)TimeSpan.FromMilliseconds(s.IntegrationPeriodMilliseconds.Value) : null))
                .ForMember(m => m.ShotTime, o => o.MapFrom(s => s.ShotTimeSeconds.HasValue ? (TimeSpan?)TimeSpan.FromSeconds(s.ShotTimeSeconds.Value) : null))
                .ForMember(m => m.Path, o => o.MapFrom((s, d, m, context) => GetImageCaptureDto(context).Path))
                .ForMember(m => m.Filename, o => o.MapFrom((s, d, m, context) => GetImageCaptureDto(context).Filename))
                .ForMember(m => m.FocalSpot, o => o.MapFrom((s, d, m, context) => GetImageCaptureDto(context).FocalSpot))
                .ForMember(m => m.ActualScanTime, o => o.MapFrom((s, d, m, context) => GetImageCaptureDto(context).ActualScanTime))
                .ForMember(m => m.RequestedScanTime, o => o.MapFrom((s, d, m, context) => GetImageCaptureDto(context).RequestedScanTime))
            ;
        }

        /// <summary>
        /// Each of the five context-based resolvers calls this separately, so the lookup runs once
        /// per member.
        /// </summary>
        private ImageCaptureDto GetImageCaptureDto(ResolutionContext context)
        {
            // If the "org" key is absent, the dictionary indexer throws KeyNotFoundException. If
            // the stored value is not an ImageCaptureDto, the as cast yields null, and the
            // caller's member access then throws NullReferenceException.
            return ((IDictionary<string, object>)context.Options.Items)["org"] as ImageCaptureDto;
        }
    }
}
