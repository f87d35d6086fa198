/*
 * Defines AutoMapper maps from the indicator service's DTOs to the gateway's web DTOs, and back
 * for settings and templates. On the way, screen_type changes form: a space-separated string of
 * names on the service side, a byte bit field on the web side, converted by
 * ScreenTypeToBitFieldMapper.
 */
using AutoMapper;
using RalvoRix.Dto;
using WebAppGatewayApi.Converters;
using WebAppGatewayApi.Indicators.Dto;

namespace WebAppGatewayApi.Indicators.Converters
{
    public class IndicatorMappingProfile : Profile
    {
        public IndicatorMappingProfile()
        {
            CreateMap<IndicatorInfoDto, IndicatorInfoWebDto>();

            CreateMap<IndicatorConfigurationDto, IndicatorConfigurationWebDto>();
            // The web settings share no member with the service's nested settings but the screen
            // settings (main there, screen here); the other members are left unset.
            CreateMap<SettingsDto, SettingsWebDto>().ForMember(m => m.main, o => o.MapFrom(s => s.screen)).ForAllOtherMembers(o => o.Ignore());
            CreateMap<SettingsScreenDto, SettingsScreenWebDto>().ForMember(m => m.screen_type, o => o.MapFrom((src, dest) => MapScreenTypeToBitField(src, dest)));

            CreateMap<DeviceInfoDto, DeviceInfoWebDto>();

            // IncludeBase makes the template maps inherit the base settings maps, so templates
            // also carry the screen settings between main and screen.
            CreateMap<SettingsTemplateDto, SettingsTemplateWebDto>().IncludeBase<SettingsDto, SettingsWebDto>();
            CreateMap<SettingsWebDto, SettingsDto>().ForMember(m => m.screen, o => o.MapFrom(s => s.main)).ForAllOtherMembers(o => o.Ignore());
            CreateMap<SettingsScreenWebDto, SettingsScreenDto>().ForMember(m => m.screen_type, o => o.MapFrom((src, dest) => MapBitFieldToScreenType(src, dest)));

          
            CreateMap<SettingsTemplateWebDto, SettingsTemplateDto>().IncludeBase<SettingsWebDto, SettingsDto>();
        }

        private static object MapScreenTypeToBitField(SettingsScreenDto settingsScreenDto, object arg)
        {
            // Splitting on spaces with empty entries removed turns "a  b " into ["a", "b"]; a null
            // screen_type throws here.
            return ScreenTypeToBitFieldMapper.MapScreenTypeToBitField(settingsScreenDto.screen_type.Split(new[]{' '}, System.StringSplitOptions.RemoveEmptyEntries));
        }

        private static object MapBitFieldToScreenType(SettingsScreenWebDto settingsScreenWebDto, object arg)
        {
            // The names come back joined with exactly one space between each.
            return string.Join(" ", ScreenTypeToBitFieldMapper.MapBitFieldToScreenType(settingsScreenWebDto.screen_type));
        }
    }
}
