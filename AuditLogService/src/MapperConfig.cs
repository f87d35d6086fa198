/*
 * Maps in both directions between the service's DTO types and its database data types, using
 * AutoMapper. The parameterless Configure() loads every map into the static AutoMapper mapper and
 * then checks that the configuration is valid. Value-like types such as ids, versions, actors and
 * versioned entities are built whole by constructors, with all members ignored. Entry and
 * EntryEntity are mapped member by member: date strings are parsed and formatted, and an Order
 * field keeps the order of an entry's scope across a round trip.
 */
using System;
using System.Linq;
using AuditLogService.Db.Data;

namespace AuditLogService
{
    public class MapperConfig
    {
        public static void Configure()
        {
            // All maps live in the overload that takes cfg; this call applies them to the static
            // mapper.
            AutoMapper.Mapper.Initialize((cfg) => Configure(cfg));
            // Throws if any destination member is neither mapped nor ignored, which is why the
            // constructor-built maps ignore all members.
            AutoMapper.Mapper.AssertConfigurationIsValid();
        }
        public static void Configure(AutoMapper.IMapperConfigurationExpression cfg)
        {
            // ConstructUsing builds the object from the DTO's Id. ForAllMembers(Ignore) stops
            // AutoMapper from then writing properties over it and lets the validity check pass.
            cfg.CreateMap<Dto.ActorIdDto, ActorId>().ConstructUsing(s => new ActorId(s.Id)).ForAllMembers(m => m.Ignore());
            cfg.CreateMap<Dto.EntryIdDto, EntryId>().ConstructUsing(s => new EntryId(s.Id)).ForAllMembers(m => m.Ignore());
            cfg.CreateMap<Dto.EntryVersionDto, EntryVersion>().ConstructUsing(s => new EntryVersion(s.Version)).ForAllMembers(m => m.Ignore());
            // The actor type is cast between the two enums by numeric value, so their underlying
            // values must match; the Id is turned into a string before it is wrapped.
            cfg.CreateMap<Dto.ActorDto, AuditLogService.Db.Data.Actor>().ConstructUsing(s => new Actor((Actor.Types)s.Type, new ActorId(s.Id.ToString()))).ForAllMembers(m => m.Ignore());
            // A null DTO Version becomes a null EntityVersion, while Entity and State must be
            // present on the DTO.
            cfg.CreateMap<Dto.VersionedEntityDto, VersionedEntity>().ConstructUsing(s => new VersionedEntity(new Entity((Entity.Types)s.Entity.Type, new EntityId(s.Entity.Id.ToString())),
                                                                                                              s.Version == null ? null : new EntityVersion(s.Version.Version),
                                                                                                              new EntityState(s.State.State),
                                                                                                              s.CreatedDate, s.CreatedBy,
                                                                                                              s.UpdatedDate, s.UpdatedBy)).ForAllMembers(m => m.Ignore());
            // Only VersionedEntity is filled, through the map above. The flattened columns, the
            // audit fields, Order and the Entry back reference are left untouched by this map.
            cfg.CreateMap<Dto.VersionedEntityDto, EntryEntity>()
                .ForMember(m => m.CreatedDate, o => o.Ignore()).ForMember(m => m.CreatedBy, o => o.Ignore())
                .ForMember(m => m.UpdatedDate, o => o.Ignore()).ForMember(m => m.UpdatedBy, o => o.Ignore())
                .ForMember(m => m.EntryIdInt, o => o.Ignore()).ForMember(m => m.EntryId, o => o.Ignore())
                .ForMember(m => m.Order, o => o.Ignore())
                .ForMember(m => m.EntryVersionInt, o => o.Ignore())
                .ForMember(m => m.EntityTypeString, o => o.Ignore()).ForMember(m => m.EntityIdString, o => o.Ignore()).ForMember(m => m.EntityState, o => o.Ignore())
                .ForMember(m => m.EntityVersion, o => o.Ignore()).ForMember(m => m.Entry, o => o.Ignore())   //  nobody's getting back reference to Entry, that's for sure...
                .ForMember(m => m.VersionedEntity, o => o.MapFrom(s => s));
            // ParseExact with a null provider uses the current culture and throws FormatException
            // on any string not shaped as "yyyy-MM-dd HH:mm:ss".
            cfg.CreateMap<Dto.EntryDto, Entry>()
                .ForMember(m => m.IdInt, o => o.Ignore()).ForMember(m => m.VersionInt, o => o.Ignore())
                .ForMember(m => m.InitiatorTypeString, o => o.Ignore()).ForMember(m => m.InitiatorId, o => o.Ignore())
                .ForMember(m => m.StartTime, o => o.MapFrom(s => DateTime.ParseExact(s.StartTime, "yyyy-MM-dd HH:mm:ss", null)))
                .ForMember(m => m.VersionTime, o => o.MapFrom(s => DateTime.ParseExact(s.VersionTime, "yyyy-MM-dd HH:mm:ss", null)))
                .ForMember(m => m.EndTime, o => o.MapFrom(s => s.EndTime == "N/A" ? System.Data.SqlTypes.SqlDateTime.MinValue :
                                                                    DateTime.ParseExact(s.EndTime, "yyyy-MM-dd HH:mm:ss", null)))
                .AfterMap((entryDto, entry) => {
                    // Runs after Scope is mapped and numbers each item by its list position, so a
                    // scope of three items gets Order 0, 1 and 2.
                    int entryEntityOrder = 0;
                    foreach (var i in entry.Scope)
                    {
                        i.Order = entryEntityOrder++;
                    }
                });

            cfg.CreateMap<AuditLogService.Db.Data.Actor, Dto.ActorDto>().ConstructUsing(s => new Dto.ActorDto((Dto.ActorTypes)s.Type, new Dto.ActorIdDto(s.Id.ToString()))).ForAllMembers(m => m.Ignore());
            cfg.CreateMap<EntryId, Dto.EntryIdDto>().ConstructUsing(s => new Dto.EntryIdDto(s.Value)).ForAllMembers(m => m.Ignore());
            cfg.CreateMap<EntryVersion, Dto.EntryVersionDto>().ConstructUsing(s => new Dto.EntryVersionDto(s.Value)).ForAllMembers(m => m.Ignore());
            // The DTO's EntryVersion comes from the EntryEntity's own EntryVersion, so that field,
            // VersionedEntity, and its Entity and State must all be set.
            cfg.CreateMap<EntryEntity, Dto.VersionedEntityDto>().ConstructUsing(s => new Dto.VersionedEntityDto(
                                                                                                              new Dto.EntityDto((Dto.EntityTypes)s.VersionedEntity.Entity.Type, new Dto.EntityIdDto(s.VersionedEntity.Entity.Id.ToString())),
                                                                                                              s.VersionedEntity.Version == null ? null : new Dto.EntityVersionDto(s.VersionedEntity.Version.Value),
                                                                                                              new Dto.EntityStateDto(s.VersionedEntity.State.Value),
                                                                                                              s.CreatedDate, s.CreatedBy,
                                                                                                              s.UpdatedDate, s.UpdatedBy,
                                                                                                              new Dto.EntryVersionDto(s.EntryVersion.Value))).ForAllMembers(m => m.Ignore());
            cfg.CreateMap<Entry, Dto.EntryDto>()
                .BeforeMap((entry, entryDto) => {
                    // A null source skips the sort.
                    if (entry != null)
                    {
                        // Replaces the source entry's Scope with a copy sorted by Order, so the
                        // DTO lists entities in the order that AfterMap numbered them on the way
                        // in.
                        entry.Scope = entry.Scope.OrderBy(i => i.Order).ToList();
                    }
                })
                .ForMember(m => m.StartTime, o => o.MapFrom(s => DorriNo.Common.Utils.DateTimeFormatter.FormatDateTime(s.StartTime)))
                .ForMember(m => m.VersionTime, o => o.MapFrom(s => DorriNo.Common.Utils.DateTimeFormatter.FormatDateTime(s.VersionTime)))
                .ForMember(m => m.EndTime, o => o.MapFrom(s => DorriNo.Common.Utils.DateTimeFormatter.FormatDateTime(s.EndTime)))
                ;

        }
    }
}
