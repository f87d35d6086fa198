/*
 * Sets up the static AutoMapper instance from one profile and checks it at startup.
 */
using AutoMapper;
using ThreatSpectGateway.Converters;

namespace ThreatSpectGateway
{
    public class MapperConfig
    {
        public static void Configure()
        {
            Mapper.Initialize(cfg => Configure(cfg));

            // Throws if any destination member is left unmapped.
            Mapper.AssertConfigurationIsValid();
        }

        public static void Configure(IMapperConfigurationExpression cfg)
        {
            cfg.AddProfile<ThreatSpectMappingProfile>();

        }

    }
}
