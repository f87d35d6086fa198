using AutoMapper;
using IndicatorGatewayApi.Indicator.Converters;
using IndicatorGatewayApi.Measurement.Converters;

namespace IndicatorGatewayApi
{
    public class MapperConfig
    {

        /// <summary>
        /// Configures Automapper and validates the configuration.
        /// </summary>
        public static void Configure()
        {

            Mapper.Initialize(cfg => { Configure(cfg); });

            // Throws during startup if either profile leaves a destination member unmapped, so
            // mapping gaps surface before the first request.
            Mapper.AssertConfigurationIsValid();
        }

        /// <summary>
        /// Configures the mapper profiles.
        /// </summary>
        /// <param name="cfg">The mapper.</param>
        public static void Configure(IMapperConfigurationExpression cfg)
        {
            cfg.AddProfile<IndicatorMappingProfile>();
            cfg.AddProfile<MeasurementMappingProfile>();
        }
    }
}
