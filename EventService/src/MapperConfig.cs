using AutoMapper;

namespace EventService
{
    public class MapperConfig
    {
        /// <summary>
        /// Events are forwarded as the EventDto they arrive in, so the service adds no maps.
        /// </summary>
        public static void Configure(IMapperConfigurationExpression cfg)
        {
        }
    }
}
