/*
 * Configures AutoMapper conversions between the V1 gateway DTOs and the internal DTOs: heartbeats
 * and their responses, commands, spectral libraries, and the settings tree in both directions. The
 * constructor registers the top-level maps and then calls MapSettings. The private helpers cover
 * the cases that are not same-name copies: auto-exposure type, and password expiry dates, which
 * are text in V1 and nullable DateTime internally.
 */
using System;
using System.Globalization;
using AutoMapper;
using IndicatorGatewayApi.Indicator.Converters;
using Newtonsoft.Json.Linq;
using NorviVia.Dto.Indicator;
using RalvoRix.Dto;

namespace IndicatorGatewayApi.Indicator.Converters
{
    public class IndicatorMappingProfile : Profile
    {
        /// <summary>
        /// Shared by both date helpers so text parsed on the way in is formatted the same way on
        /// the way out; 24-hour clock, whole seconds.
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        public IndicatorMappingProfile()
        {
            // These destination members are left at their defaults; Ignore keeps them from
            // counting as unmapped.
            CreateMap<HeartbeatV1Dto, HeartbeatDto>()
                .ForMember(m => m.ServerTimestamp, o => o.Ignore())
                .ForMember(m => m.ExternalIpAddress, o => o.Ignore())
                .ForMember(m => m.FactoryResetPerformed, o => o.Ignore());

            // Include makes a LogCommandDto held as an IndicatorCommandDto map to LogCommandV1Dto
            // rather than the base V1 type.
            CreateMap<IndicatorCommandDto, IndicatorCommandV1Dto>()
                .Include<LogCommandDto, LogCommandV1Dto>();

            CreateMap<LogCommandDto, LogCommandV1Dto>();
            CreateMap<UpdateIndicatorCommandV1Dto, UpdateIndicatorCommandDto>();

            // Commands arrive as JObjects, so IndicatorCommandV1Converter resolves them instead of
            // member-by-member copying.
            CreateMap<DynamicHeartbeatResponseDto, HeartbeatResponseV1Dto>()
                .ForMember(m => m.Commands, o => o.MapFrom<IndicatorCommandV1Converter>());

            // LibraryId drops the first four characters of DbId, e.g. "abcd123" becomes "123"; a
            // DbId shorter than four characters makes Substring throw.
            CreateMap<NorviVia.Dto.Measurement.SpectralDbDto, LibraryOnIndicatorDto>()
                .ForMember(m => m.LibraryId, o => o
                    .MapFrom(s => s.DbId
                        .Substring(4)))
                .ForMember(m => m.LibraryVersion, o => o
                    .MapFrom(s => s.DbVersion));

            MapSettings();
        }

        /// <summary>
        /// Each nested settings type needs its own map so AutoMapper can recurse through the tree;
        /// V1-to-internal maps come first, then the reverse ones.
        /// </summary>
        private void MapSettings()
        {
            CreateMap<IndicatorConfigurationWithDeviceInfoV1Dto, IndicatorConfigurationDto>();

            // users is not copied from the source; the caller must pass a "users" entry in the Map
            // call's options items.
            CreateMap<SettingsV1Dto, SettingsDto>()
                .ForMember(m => m.SyncStatus, o => o.Ignore())
                .ForMember(m => m.users, o => o.MapFrom((s, d, m, context) =>
                    context.Options.Items["users"]));

            CreateMap<DeviceInfoV1Dto, DeviceInfoDto>();

            CreateMap<SettingsNetworkWlanV1Dto, SettingsNetworkWlanDto>();

            CreateMap<SettingsNetworkV1Dto, SettingsNetworkDto>();

            CreateMap<SettingsInstrumentAddSubstanceV1Dto, SettingsInstrumentAddSubstanceDto>();

            // type goes through MapAutoExposureType because V1 also carries the older enable flag.
            CreateMap<SettingsInstrumentScanAutoExposureV1Dto, SettingsInstrumentScanAutoExposureDto>()
                .ForMember(m => m.type, o => o.MapFrom<object>(MapAutoExposureType));

            CreateMap<SettingsInstrumentScanV1Dto, SettingsInstrumentScanDto>();

            CreateMap<SettingsInstrumentV1Dto, SettingsInstrumentDto>();

            CreateMap<SettingsBatteryV1Dto, SettingsBatteryDto>();

            CreateMap<SettingsScreenV1Dto, SettingsScreenDto>();

            CreateMap<SettingsHeaderV1Dto, SettingsHeaderDto>();

            CreateMap<SettingsDelayV1Dto, SettingsDelayDto>();

            CreateMap<SettingsResultV1Dto, SettingsResultDto>();

            CreateMap<SettingsTimeV1Dto, SettingsTimeDto>();

            CreateMap<IndicatorUserInfoV1Dto, IndicatorUserInfoDto>();

            CreateMap<IndicatorUserPrivilegesV1Dto, IndicatorUserPrivilegesDto>();

            CreateMap<IndicatorUserV1Dto, IndicatorUserDto>()
                .ForMember(m => m.password_expiry_date, o => o.MapFrom(u => String2DateTime(u.password_expiry_date)));

            CreateMap<SettingsDisplayDelayV1Dto, SettingsDisplayDelayDto>();

            CreateMap<SettingsDisplayBacklightV1Dto, SettingsDisplayBacklightDto>();

            CreateMap<SettingsDisplayV1Dto, SettingsDisplayDto>();

            CreateMap<SettingsTemperatureV1Dto, SettingsTemperatureDto>();

            CreateMap<DeviceInfoStorageV1Dto, DeviceInfoStorageDto>();

            // Reverse maps from here on, used when sending internal settings back out as V1.
            CreateMap<SettingsDto, SettingsV1Dto>();

            CreateMap<SettingsNetworkWlanDto, SettingsNetworkWlanV1Dto>();

            CreateMap<SettingsNetworkDto, SettingsNetworkV1Dto>();

            CreateMap<SettingsInstrumentAddSubstanceDto, SettingsInstrumentAddSubstanceV1Dto>();

            // Only enable needs a rule: true for any type except Off; type itself is copied.
            CreateMap<SettingsInstrumentScanAutoExposureDto, SettingsInstrumentScanAutoExposureV1Dto>()
                .ForMember(m => m.enable, o => o.MapFrom(s => s.type != AutoExposureType.Off));

            CreateMap<SettingsInstrumentScanDto, SettingsInstrumentScanV1Dto>();

            CreateMap<SettingsInstrumentDto, SettingsInstrumentV1Dto>();

            CreateMap<SettingsBatteryDto, SettingsBatteryV1Dto>();

            CreateMap<SettingsScreenDto, SettingsScreenV1Dto>();

            CreateMap<SettingsHeaderDto, SettingsHeaderV1Dto>();

            CreateMap<SettingsDelayDto, SettingsDelayV1Dto>();

            CreateMap<SettingsResultDto, SettingsResultV1Dto>();

            CreateMap<SettingsTimeDto, SettingsTimeV1Dto>();

            CreateMap<IndicatorUserInfoDto, IndicatorUserInfoV1Dto>();

            CreateMap<IndicatorUserPrivilegesDto, IndicatorUserPrivilegesV1Dto>();

            CreateMap<IndicatorUserDto, IndicatorUserV1Dto>()
                .ForMember(m => m.password_expiry_date, o => o.MapFrom(u => DateTime2String(u.password_expiry_date)));

            CreateMap<SettingsDisplayDelayDto, SettingsDisplayDelayV1Dto>();

            CreateMap<SettingsDisplayBacklightDto, SettingsDisplayBacklightV1Dto>();

            CreateMap<SettingsDisplayDto, SettingsDisplayV1Dto>();

            CreateMap<SettingsTemperatureDto, SettingsTemperatureV1Dto>();

            CreateMap<DeviceInfoStorageDto, DeviceInfoStorageV1Dto>();
        }
        /// <summary>
        /// A V1 type other than Off wins and is passed on for AutoMapper to convert; with Off,
        /// enable picks Standard (true) or Off (false).
        /// </summary>
        private object MapAutoExposureType(SettingsInstrumentScanAutoExposureV1Dto arg, object c)
        {
            return arg.type != AutoExposureTypeV1.Off
                ? (object)arg.type
                : (arg.enable ? AutoExposureType.Standard : AutoExposureType.Off);
        }

        /// <summary>
        /// Blank or null text gives null; otherwise the text must match DateTimeFormat exactly or
        /// ParseExact throws FormatException.
        /// </summary>
        private static DateTime? String2DateTime(string dateTimeString)
        {
            return string.IsNullOrWhiteSpace(dateTimeString)
                ? (DateTime?)null
                : DateTime.ParseExact(dateTimeString, DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null stays null; any fractional seconds are dropped by the format.
        /// </summary>
        private static string DateTime2String(DateTime? dateTime)
        {
            return dateTime == null
                ? null
                : dateTime.Value.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }
    }
}
