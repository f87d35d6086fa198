/*
 * Registers AutoMapper maps between the database entities and the DTOs used by controllers and
 * services, and marks some DateTime fields as UTC when they are mapped to DTOs. Configure()
 * initializes the static Mapper through the overload that takes a configuration expression. That
 * overload adds the top-level maps and calls MapSettings for the settings, device-info and
 * indicator-user object graphs. Most DTO-to-entity maps ignore keys, foreign-key ids and
 * navigation properties, so the mapper leaves those members untouched. Validation runs only after
 * every map is registered, so any new destination member must be mapped or ignored before startup
 * succeeds.
 */
using System;
using AutoMapper;
using RalvoRix.Controllers;
using RalvoRix.Db.Data;
using RalvoRix.Db.Models;
using RalvoRix.Dto;
using RalvoRix.Services;
using File = RalvoRix.Db.Data.File;
using IndicatorLibraryState = RalvoRix.Db.Data.IndicatorLibraryState;

namespace RalvoRix
{
    public class MapperConfig
    {
        /// <summary>
        /// Must run before the static Mapper is used. AssertConfigurationIsValid throws if any
        /// destination member in a registered map has no matching source and is not ignored, which
        /// is why the many Ignore calls below are needed.
        /// </summary>
        public static void Configure()
        {
            Mapper.Initialize(static cfg => Configure(cfg));

            Mapper.AssertConfigurationIsValid();
        }

        /// <summary>
        /// Kept apart from the parameterless overload so the same maps can be applied to any
        /// configuration expression, not only the static Mapper.
        /// </summary>
        public static void Configure(IMapperConfigurationExpression cfg)
        {
            cfg.CreateMap<Firmware, FirmwareDto>();

            // Order and DependantOrder are ignored, so mapping an incoming FirmwareWithFileDto
            // onto a Firmware never sets them from the request.
            cfg.CreateMap<FirmwareWithFileDto, Firmware>()
                .IgnoreBaseModel()
                .ForMember(m => m.Order, static o => o.Ignore())
                .ForMember(m => m.DependantOrder, static o => o.Ignore());

            cfg.CreateMap<File, FileDto>();
            cfg.CreateMap<FileDto, File>();

            cfg.CreateMap<HeartbeatDto, Heartbeat>()
                .IgnoreBaseModel();

            // Include makes the LogCommand to LogCommandDto map reuse this map's member rules, so
            // log commands also get their CreatedDate marked as UTC.
            cfg.CreateMap<IndicatorCommand, IndicatorCommandDto>()
                .Include<LogCommand, LogCommandDto>()
                .ForMember(m => m.CreatedDate, static o => o.MapFrom(s => AsUtc(s.CreatedDate)));

            cfg.CreateMap<LogCommand, LogCommandDto>();
            // Maps a base command into the derived type. FileId and Position are ignored because
            // IndicatorCommand supplies no value for them, and validation would otherwise fail.
            cfg.CreateMap<IndicatorCommand, LogCommand>()
                .ForMember(m => m.FileId, static o => o.Ignore())
                .ForMember(m => m.Position, static o => o.Ignore());

            MapSettings(cfg);

            // Unlike the SettingsDto map in MapSettings, this map does not ignore TemplateName, so
            // a template's name is copied from the DTO. Id, IndicatorId, Version and SyncStatus
            // are still not taken from it.
            cfg.CreateMap<SettingsTemplateDto, Settings>()
                .IgnoreBaseModel()
                .ForMember(m => m.Id, static o => o.Ignore())
                .ForMember(m => m.IndicatorId, static o => o.Ignore())
                .ForMember(m => m.Version, static o => o.Ignore())
                .ForMember(m => m.SyncStatus, static o => o.Ignore());

            // The null check keeps a missing UpdatedDate null rather than passing it to AsUtc. A
            // present value is relabelled as UTC in the same way as CreatedDate.
            cfg.CreateMap<Settings, SettingsTemplateDto>()
                .ForMember(m => m.CreatedDate, static o => o.MapFrom(s => AsUtc(s.CreatedDate)))
                .ForMember(m => m.UpdatedDate, static o => o.MapFrom(s => s.UpdatedDate != null ? AsUtc(s.UpdatedDate.Value) : (DateTime?) null));

            // IsOnline has no source on Indicator, so the mapper leaves it at its default value.
            cfg.CreateMap<Indicator, IndicatorDto>()
                .ForMember(m => m.IsOnline, static o => o.Ignore());

            // OemSerialNumber is likewise left at its default because IndicatorInfo has no value
            // for it.
            cfg.CreateMap<IndicatorInfo, IndicatorInfoDto>()
                .ForMember(m => m.OemSerialNumber, static o => o.Ignore());

            // Heartbeat
            cfg.CreateMap<Heartbeat, HeartbeatDto>()
                .ForMember(m => m.ServerTimestamp, static o => o.MapFrom(s => AsUtc(s.ServerTimestamp)))
                .ForMember(m => m.FactoryResetPerformed, static o => o.MapFrom(s => s.FactoryResetPerformed.HasValue ? AsUtc(s.FactoryResetPerformed.Value) : (DateTime?) null));

            // IndicatorId, Index and FileId are not read from the DTO, so an entry built from a
            // DTO holds only the logged values.
            cfg.CreateMap<LogEntryDto, LogEntry>()
                .IgnoreBaseModel()
                .ForMember(m => m.IndicatorId, static o => o.Ignore())
                .ForMember(m => m.Index, static o => o.Ignore())
                .ForMember(m => m.FileId, static o => o.Ignore());

            cfg.CreateMap<LogEntry, LogEntryDto>();

            // Every mapped library gets State set to Active whatever the DTO contains. The entity
            // Id, the indicator link and DownloadDate are not copied.
            cfg.CreateMap<LibraryOnIndicatorDto, IndicatorLibrary>()
                .IgnoreBaseModel()
                .ForMember(m => m.Indicator, static o => o.Ignore())
                .ForMember(m => m.IndicatorId, static o => o.Ignore())
                .ForMember(m => m.State, static o => o.MapFrom(s => IndicatorLibraryState.Active))
                .ForMember(m => m.Id, static o => o.Ignore())
                .ForMember(m => m.DownloadDate, static o => o.Ignore());

            // Include lets the derived type that carries an indicator count reuse this base map,
            // so the extra count map below only adds what differs.
            cfg.CreateMap<IndicatorLibrary, IndicatorLibraryDto>()
                .Include<IndicatorLibraryWithIndicatorCount, IndicatorLibraryWithIndicatorCountDto>();

            cfg.CreateMap<IndicatorLibraryWithIndicatorCount, IndicatorLibraryWithIndicatorCountDto>();

            cfg.CreateMap<IndicatorAuthentication, IndicatorAuthenticationDto>();
        }

        /// <summary>
        /// Registers two-way maps for the nested parts of Settings, DeviceInfo and IndicatorUser.
        /// In each DTO-to-entity map here, the parent navigation property and key (SettingsId,
        /// UserId or IndicatorId) are ignored, so a mapped child carries only its own values.
        /// </summary>
        private static void MapSettings(IMapperConfigurationExpression cfg)
        {
            cfg.CreateMap<DeviceInfo, DeviceInfoDto>();
            cfg.CreateMap<DeviceInfoDto, DeviceInfo>()
                .IgnoreBaseModel()
                .ForMember(m => m.IndicatorId, static o => o.Ignore());

            cfg.CreateMap<Settings, SettingsDto>();
            // TemplateName is ignored here, so mapping a plain SettingsDto onto existing Settings
            // keeps the stored template name.
            cfg.CreateMap<SettingsDto, Settings>()
                .IgnoreBaseModel()
                .ForMember(m => m.Id, static o => o.Ignore())
                .ForMember(m => m.IndicatorId, static o => o.Ignore())
                .ForMember(m => m.Version, static o => o.Ignore())
                .ForMember(m => m.SyncStatus, static o => o.Ignore())
                .ForMember(m => m.TemplateName, static o => o.Ignore());

            // These entity-to-DTO maps need no member rules because each DTO member matches a
            // source member by name, which the validation in Configure() checks.
            cfg.CreateMap<SettingsNetworkWlan, SettingsNetworkWlanDto>();
            cfg.CreateMap<SettingsNetwork, SettingsNetworkDto>();
            cfg.CreateMap<SettingsInstrumentAddSubstance, SettingsInstrumentAddSubstanceDto>();
            cfg.CreateMap<SettingsInstrumentScanAutoExposure, SettingsInstrumentScanAutoExposureDto>();
            cfg.CreateMap<SettingsInstrumentScan, SettingsInstrumentScanDto>();
            cfg.CreateMap<SettingsInstrument, SettingsInstrumentDto>();
            cfg.CreateMap<SettingsBattery, SettingsBatteryDto>();
            cfg.CreateMap<SettingsScreen, SettingsScreenDto>();
            cfg.CreateMap<SettingsHeader, SettingsHeaderDto>();
            cfg.CreateMap<SettingsDelay, SettingsDelayDto>();
            cfg.CreateMap<SettingsResult, SettingsResultDto>();
            cfg.CreateMap<SettingsTime, SettingsTimeDto>();
            cfg.CreateMap<IndicatorUserInfo, IndicatorUserInfoDto>();
            cfg.CreateMap<IndicatorUserPrivileges, IndicatorUserPrivilegesDto>();
            cfg.CreateMap<IndicatorUser, IndicatorUserDto>();
            cfg.CreateMap<SettingsDisplayDelay, SettingsDisplayDelayDto>();
            cfg.CreateMap<SettingsDisplayBacklight, SettingsDisplayBacklightDto>();
            cfg.CreateMap<SettingsDisplay, SettingsDisplayDto>();
            cfg.CreateMap<SettingsTemperature, SettingsTemperatureDto>();
            cfg.CreateMap<DeviceInfoStorage, DeviceInfoStorageDto>();

            cfg.CreateMap<SettingsNetworkWlanDto, SettingsNetworkWlan>()
                .ForMember(dto => dto.SettingsNetwork, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsNetworkDto, SettingsNetwork>()
                .ForMember(dto => dto.Settings, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsInstrumentAddSubstanceDto, SettingsInstrumentAddSubstance>()
                .ForMember(dto => dto.SettingsInstrument, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsInstrumentScanAutoExposureDto, SettingsInstrumentScanAutoExposure>()
                .ForMember(dto => dto.SettingsInstrumentScan, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsInstrumentScanDto, SettingsInstrumentScan>()
                .ForMember(dto => dto.SettingsInstrument, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsInstrumentDto, SettingsInstrument>()
                .ForMember(dto => dto.Settings, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsBatteryDto, SettingsBattery>()
                .ForMember(dto => dto.Settings, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsScreenDto, SettingsScreen>()
                .ForMember(dto => dto.Settings, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsHeaderDto, SettingsHeader>()
                .ForMember(dto => dto.Settings, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsDelayDto, SettingsDelay>()
                .ForMember(dto => dto.Settings, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsResultDto, SettingsResult>()
                .ForMember(dto => dto.Settings, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsTimeDto, SettingsTime>()
                .ForMember(dto => dto.Settings, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<IndicatorUserInfoDto, IndicatorUserInfo>()
                .ForMember(dto => dto.IndicatorUser, static mce => mce.Ignore())
                .ForMember(dto => dto.UserId, static mce => mce.Ignore());

            cfg.CreateMap<IndicatorUserPrivilegesDto, IndicatorUserPrivileges>()
                .ForMember(dto => dto.IndicatorUser, static mce => mce.Ignore())
                .ForMember(dto => dto.UserId, static mce => mce.Ignore());

            // IndicatorUser also ignores its own Id, so a user mapped from a DTO keeps whatever
            // key the destination already has.
            cfg.CreateMap<IndicatorUserDto, IndicatorUser>()
                .ForMember(dto => dto.Id, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore())
                .ForMember(dto => dto.Settings, static mce => mce.Ignore());

            cfg.CreateMap<SettingsDisplayDelayDto, SettingsDisplayDelay>()
                .ForMember(dto => dto.SettingsDisplay, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsDisplayBacklightDto, SettingsDisplayBacklight>()
                .ForMember(dto => dto.SettingsDisplay, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsDisplayDto, SettingsDisplay>()
                .ForMember(dto => dto.Settings, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            cfg.CreateMap<SettingsTemperatureDto, SettingsTemperature>()
                .ForMember(dto => dto.Settings, static mce => mce.Ignore())
                .ForMember(dto => dto.SettingsId, static mce => mce.Ignore());

            // DeviceInfoStorage hangs off DeviceInfo rather than Settings, so its ignored parent
            // key is IndicatorId rather than SettingsId.
            cfg.CreateMap<DeviceInfoStorageDto, DeviceInfoStorage>()
                .ForMember(dto => dto.IndicatorId, static mce => mce.Ignore())
                .ForMember(dto => dto.DeviceInfo, static mce => mce.Ignore());
        }

        /// <summary>
        /// SpecifyKind only changes the Kind flag and does not shift the clock time. For example,
        /// 10:00 with Kind Unspecified becomes 10:00 with Kind Utc, not a converted hour, so
        /// serializers then treat the stored value as UTC.
        /// </summary>
        private static DateTime AsUtc(DateTime dateTime)
        {
            return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
        }
    }
}
