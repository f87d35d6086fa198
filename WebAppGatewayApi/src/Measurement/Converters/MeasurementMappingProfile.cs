/*
 * Configures AutoMapper maps between the measurement service's DTOs and the gateway's web DTOs, in
 * both directions. Most members map by matching names. The custom rules fill the cost fields from
 * a "cost" CostDto that the caller must pass in the mapping options, turn SignalStrength into a
 * 0–1 Quality score, and convert ScreenType through ScreenTypeToBitFieldMapper in each direction.
 * Members with no source are ignored explicitly, and the reverse measurement map reuses the base
 * data map through IncludeBase.
 */
using System;
using AutoMapper;
using TenantService.Dto;
using WebAppGatewayApi.Converters;
using WebAppGatewayApi.Dto;
using WebAppGatewayApi.Measurement.Dto;
using LibraryItemDetailsWebDto = WebAppGatewayApi.Measurement.Dto.LibraryItemDetailsWebDto;
using LibraryItemWebDto = WebAppGatewayApi.Measurement.Dto.LibraryItemWebDto;
using MeasurementDataDto = MeasurementService.Dto.MeasurementDataDto;
using MeasurementDataWebDto = WebAppGatewayApi.Measurement.Dto.MeasurementDataWebDto;
using MeasurementInfoListWebDto = WebAppGatewayApi.Measurement.Dto.MeasurementInfoListWebDto;
using MeasurementInfoWebDto = WebAppGatewayApi.Measurement.Dto.MeasurementInfoWebDto;
using MeasurementResultWebDto = WebAppGatewayApi.Measurement.Dto.MeasurementResultWebDto;
using MeasurementWebDto = WebAppGatewayApi.Measurement.Dto.MeasurementWebDto;
using UpdateMeasurementWebDto = WebAppGatewayApi.Measurement.Dto.UpdateMeasurementWebDto;

namespace WebAppGatewayApi.Measurement.Converters
{
    public class MeasurementMappingProfile : Profile
    {
        public MeasurementMappingProfile()
        {
            // The cost members come from the per-call "cost" item, not from the source object, and
            // GetCostDto runs once for each of the two members.
            CreateMap<MeasurementService.Dto.LibraryWithExtendedInfoDto, LibraryWithCostDto>()
                .ForMember(m => m.CostToUse, o => o.MapFrom((s, d, m, context) => GetCostDto(context).CostToUse))
                .ForMember(m => m.CurrentValue, o => o.MapFrom((s, d, m, context) => GetCostDto(context).CurrentValue));

            // Unlike the library map, the cost members are ignored here, so mapping items needs no
            // "cost" item and leaves both members unset.
            CreateMap<MeasurementService.Dto.LibraryItemInfoDto, LibraryItemInfoWithCostDto>()
                .ForMember(m => m.CostToUse, o => o.Ignore())
                .ForMember(m => m.CurrentValue, o => o.Ignore());

            CreateMap<MeasurementService.Dto.LibraryWithExtendedInfoDto, LibraryWithIndicatorCountDto>()
                .ForMember(m => m.IndicatorCount, o => o.Ignore());

            CreateMap<MeasurementService.Dto.MeasurementDetailsDto, MeasurementDetailsWebDto>();
            CreateMap<MeasurementService.Dto.MeasurementDto, MeasurementWebDto>();
            // ResultMatches is left for the caller to fill. ScreenType goes from the service form
            // to the web bit field.
            CreateMap<MeasurementService.Dto.MeasurementResultDto, MeasurementResultWebDto>()
                .ForMember(m => m.ResultMatches, o => o.Ignore())
                .ForMember(m => m.ScreenType, o => o.MapFrom(MapScreenTypeToBitField));
            CreateMap<MeasurementDataDto, MeasurementDataWebDto>();
            CreateMap<MeasurementService.Dto.MeasurementInfoDto, MeasurementInfoWebDto>()
                .ForMember(m => m.Quality, o => o.MapFrom(MapSignalStrengthToQuality));
            CreateMap<MeasurementService.Dto.MeasurementInfoListDto, MeasurementInfoListWebDto>();

            CreateMap<MeasurementService.Dto.LibraryItemDto, LibraryItemWebDto>();
            CreateMap<MeasurementService.Dto.LibraryItemDetailsDto, LibraryItemDetailsWebDto>()
                .ForMember(m => m.IsLicensed, o => o.Ignore());

            // IncludeBase applies the MeasurementDataWebDto to MeasurementDataDto configuration,
            // so the five members ignored there stay unset on a full measurement as well.
            CreateMap<MeasurementWebDto, MeasurementService.Dto.MeasurementDto>()
                .IncludeBase<MeasurementDataWebDto, MeasurementDataDto>();

            CreateMap<MeasurementResultWebDto, MeasurementService.Dto.MeasurementResultDto>()
                .ForMember(m => m.ScreenType, o => o.MapFrom(MapBitFieldToScreenType));

            CreateMap<LibraryItemWebDto, MeasurementService.Dto.LibraryItemDto>();
            // The web DTO has none of these five members, so they are ignored rather than reported
            // as unmapped, and they are left untouched on the destination.
            CreateMap<MeasurementDataWebDto, MeasurementDataDto>()
                .ForMember(m => m.Background, o => o.Ignore())
                .ForMember(m => m.Foreground, o => o.Ignore())
                .ForMember(m => m.ProcessedSpectrum, o => o.Ignore())
                .ForMember(m => m.NistPolynomial, o => o.Ignore())
                .ForMember(m => m.XnmPolynomial, o => o.Ignore());

            CreateMap<UpdateMeasurementWebDto, MeasurementService.Dto.UpdateMeasurementDto>();
        }

        /// <summary>
        /// Reads the "cost" entry from the options passed to Map. If the key is missing, the
        /// dictionary lookup throws. If the value has another type, the as-cast yields null, and
        /// reading CostToUse then throws.
        /// </summary>
        CostDto GetCostDto(ResolutionContext context)
        {
            return context.Options.Items["cost"] as CostDto;
        }

        /// <summary>
        /// Maps signal strength onto 0–100 in three linear bands, caps the result at 100 and scales
        /// it to 0–1. For example, 10 gives 20, so 0.2; 30 gives (30-15)*1.6+30 = 54, so 0.54; 100
        /// gives 60*0.33+80 = 99.8, so 0.998; 101 gives 100.13, which is capped to 1.0. Only the
        /// upper end is clamped.
        /// </summary>
        static object MapSignalStrengthToQuality(MeasurementService.Dto.MeasurementInfoDto measurementInfoDto, object c)
        {
            var signalStrength = measurementInfoDto.SignalStrength;

            double quality;
            // The bands are values below 16, values below 41, and the rest. For example, 40 lands
            // in the middle band and gives 70.
            if (signalStrength < 16)
                quality = signalStrength * 2;
            else if (signalStrength < 41)
                quality = (signalStrength - 15) * 1.6 + 30;
            else
                quality = (signalStrength - 40) * 0.33 + 80;

            quality = Math.Min(100.0, quality);
            return quality/100.0;
        }

        static object MapScreenTypeToBitField(MeasurementService.Dto.MeasurementResultDto measurementResultDto, object c)
        {
            return ScreenTypeToBitFieldMapper.MapScreenTypeToBitField(measurementResultDto.ScreenType);
        }

        /// <summary>
        /// Joins the mapper's result with single spaces to form the service's ScreenType string.
        /// </summary>
        static object MapBitFieldToScreenType(MeasurementResultWebDto measurementResultWebDto, object c)
        {
            return String.Join(" ", ScreenTypeToBitFieldMapper.MapBitFieldToScreenType(measurementResultWebDto.ScreenType));
        }
    }
}
