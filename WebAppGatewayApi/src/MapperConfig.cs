/*
 * Sets up AutoMapper's static mapper with four profiles and one EventDto map, then validates it;
 * AssertConfigurationIsValid throws at startup if any destination member is neither mapped nor
 * ignored. The overload taking a configuration expression lets other setups reuse the same maps.
 */
using AutoMapper;
using EventService.Client;
using WebAppGatewayApi.CaseReport.Converters;
using WebAppGatewayApi.Dto;
using WebAppGatewayApi.ImageCapture.Converters;
using WebAppGatewayApi.Indicators.Converters;
using WebAppGatewayApi.Measurement.Converters;

namespace WebAppGatewayApi
{
    public class MapperConfig
    {
        public static void Configure()
        {
            Mapper.Initialize(cfg => Configure(cfg));
            Mapper.AssertConfigurationIsValid();
        }

        public static void Configure(IMapperConfigurationExpression cfg)
        {
            cfg.AddProfile<IndicatorMappingProfile>();
            cfg.AddProfile<MeasurementMappingProfile>();
            cfg.AddProfile<ImageCaptureMappingProfile>();
            cfg.AddProfile<CaseReportMappingProfile>();
            cfg.CreateMap<EventService.Client.EventDto, WebAppGatewayApi.Dto.EventDto>();
        }
    }
}
