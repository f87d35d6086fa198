/*
 * Defines the AutoMapper maps from entities to view models, and from a User to its history
 * snapshot. Configure() loads them into the static Mapper that the repositories use and then
 * validates them, so any destination member left unmapped throws at startup.
 */
using AutoMapper;
using DorriNo.Common.Utils;
using System;
using System.Web;

namespace WindowsAuthorizationService
{
    public class MapperConfig
    {
        public static void Configure()
        {
            Mapper.Initialize(cfg =>
            {
                Configure(cfg);
            });
            
            Mapper.AssertConfigurationIsValid();
        }

        /// <summary>
        /// Accepts any configuration expression, so the same maps can be added to a configuration
        /// other than the static one.
        /// </summary>
        public static void Configure(IMapperConfigurationExpression cfg)
        {
            //USER MAPPING

            cfg.CreateMap<User, UserVM>()
                 .ForMember(dest => dest.SID, map => 
                 {
                     map.MapFrom(src => src.Id);
                 })
                 .ForMember(dest => dest.StateValidFrom, map =>
                 {
                     map.MapFrom(src => DateTimeFormatter.FormatDateTime(src.StateValidFrom));
                 });

            cfg.CreateMap<User, LiteUserVM>()
                 .ForMember(dest => dest.SID, map =>
                 {
                     map.MapFrom(src => src.Id);
                 });

            // Members with matching names, such as Domain, Name, Type, Version and StateValidFrom,
            // copy by convention, so the snapshot holds the user's state at the moment of mapping.
            cfg.CreateMap<User, UserHistory>()
                .ForMember(dest => dest.Id, map =>
                {
                    map.MapFrom(src => Guid.NewGuid());
                })
                .ForMember(dest => dest.UserID, map =>
                {
                    map.MapFrom(src => src.Id);
                })
                .ForMember(dest => dest.StateValidUntil, map =>
                {
                    map.MapFrom(src => DateTime.Now);
                })
                .ForMember(dest => dest.UpdatedByUserId, map =>
                {
                    // The caller sets the updater after mapping; ignoring these two members keeps
                    // the startup validation from throwing.
                    map.Ignore();
                })
                .ForMember(dest => dest.UpdatedByUser, map =>
                {
                    map.Ignore();
                });

            //USER HISTORY MAPPING

            cfg.CreateMap<UserHistory, UserHistoryVM>()
                 .ForMember(dest => dest.StateValidFrom, map =>
                 {
                     map.MapFrom(src => DateTimeFormatter.FormatDateTime(src.StateValidFrom));
                 })
                .ForMember(dest => dest.StateValidUntil, map =>
                {
                    map.MapFrom(src => DateTimeFormatter.FormatDateTime(src.StateValidUntil));
                });
        }
    }
}
