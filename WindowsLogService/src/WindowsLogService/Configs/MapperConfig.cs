/*
 * Sets up AutoMapper maps both ways between the stored log entity and its transfer object.
 * Configure() initializes the static Mapper and then validates it, so an unmapped destination
 * member throws at startup. The overload taking a configuration expression lets a caller add the
 * same maps to its own configuration. Only the outgoing event time is transformed, through
 * DateTimeFormatter.
 */
using AutoMapper;
using WindowsLogService.Dto;
using WindowsLogService.Db.Data;
using DorriNo.Common.Utils;

namespace WindowsLogService.Configs
{
    public class MapperConfig
    {
        public static void Configure()
        {
            // Auto mapper configuration
            Mapper.Initialize(cfg =>
            {
                // Delegating to the overload keeps one set of map definitions for both the static
                // and the caller-built configuration.
                Configure(cfg);
            });

            Mapper.AssertConfigurationIsValid();
        }

        public static void Configure(IMapperConfigurationExpression cfg)
        {
            // entity => viewmodel
            cfg.CreateMap<WindowsLog, WindowsLogEntryDto>()
                .ForMember(m => m.Id, o => o.MapFrom(s => s.Id))
                .ForMember(m => m.AccountName, o => o.MapFrom(s => s.AccountName))
                .ForMember(m => m.DomainName, o => o.MapFrom(s => s.DomainName))
                .ForMember(m => m.EventTime, o => o.MapFrom(s => DateTimeFormatter.FormatDateTime(s.EventTime)))
                .ForMember(m => m.EventType, o => o.MapFrom(s => s.EventType));

            // viewmodel => entity
            cfg.CreateMap<WindowsLogEntryDto, WindowsLog>()
                .ForMember(m => m.Id, o => o.MapFrom(s => s.Id))
                .ForMember(m => m.AccountName, o => o.MapFrom(s => s.AccountName))
                .ForMember(m => m.DomainName, o => o.MapFrom(s => s.DomainName))
                .ForMember(m => m.EventTime, o => o.MapFrom(s => s.EventTime))
                .ForMember(m => m.EventType, o => o.MapFrom(s => s.EventType));
        }
    }
}
