/*
 * Sets up the AutoMapper conversions between the case report service's DTOs and the gateway's web
 * DTOs, in both directions. Reading a report relabels its Time as UTC and skips Items, Version and
 * item Data. Writing one back maps Items explicitly. Each item's Version is restored from an
 * original report passed in the mapping options under "org".
 */
using System;
using System.Linq;
using AutoMapper;
using CaseReportService.Dto;
using MeasurementService.Dto;
using MeasurementWebDto = WebAppGatewayApi.Measurement.Dto.MeasurementDetailsWebDto;

namespace WebAppGatewayApi.CaseReport.Converters
{
    public class CaseReportMappingProfile : Profile
    {
        public CaseReportMappingProfile()
        {
            CreateMap<CaseReportInfoListDto, Dto.CaseReportInfoListWebDto>();
            // SpecifyKind only changes the Kind flag, so 10:00 Unspecified becomes 10:00 Utc with
            // the clock value unchanged.
            CreateMap<CaseReportInfoDto, Dto.CaseReportInfoWebDto>()
                .ForMember(m => m.Time, o => o.MapFrom(s => AsUtc(s.Time)));
                
            // Items and Version are ignored, so a web report mapped here has neither filled in.
            CreateMap<CaseReportDto, Dto.CaseReportWebDto>()
                .ForMember(m => m.Items, o => o.Ignore())
                .ForMember(m => m.Version, o => o.Ignore())
                .ForMember(m => m.Time, o => o.MapFrom(s => AsUtc(s.Time)));

            CreateMap<Dto.CaseReportWebDto, CaseReportDto>()
                .ForMember(m => m.Items, o => o.MapFrom(s => s.Items));
            // Include registers the two derived item maps under this base map so they share its
            // configuration.
            CreateMap<CaseReportItemDto, Dto.CaseReportItemWebDto>()
                .Include<CaseReportItemDto, Dto.CaseReportMeasurementItemWebDto>()
                .Include<CaseReportItemDto, Dto.CaseReportImageCaptureItemWebDto>();
            CreateMap<CaseReportItemDto, Dto.CaseReportMeasurementItemWebDto>()
                .ForMember(m => m.Data, o => o.Ignore())
                ;
            CreateMap<CaseReportItemDto, Dto.CaseReportImageCaptureItemWebDto>()
                .ForMember(m => m.Data, o => o.Ignore())
                ;
            // The web items carry no version: an update keeps each item's pinned version from the
            // original report that the caller hands in as "org".
            CreateMap<Dto.CaseReportItemWebDto, CaseReportItemDto>()
                .ForMember(dest => dest.Version, o => o.MapFrom((src, dest, version, context) => context.Options.Items.TryGetValue("org", out var org)
                    ? ((CaseReportDto)org).Items?.FirstOrDefault(i => i.ItemType == src.ItemType && i.ItemValue == src.ItemValue)?.Version : null))
                ;
        }

        /// <summary>
        /// Relabels the value only and does no time-zone conversion.
        /// </summary>
        private static DateTime AsUtc(DateTime dateTime) => DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
    }
}
