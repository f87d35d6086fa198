/*
 * Relays indicator configuration between the device-facing V1 DTOs and the configuration client.
 * Get fetches one settings object and splits it into a settings part and a mapped user list. Post
 * maps the incoming DTO back into the client's shape and forwards it, keeping no state beyond the
 * client.
 */
using DorriNo.Common.Autofac;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using NorviVia.Dto.Indicator;
using RalvoRix.Client;
using RalvoRix.Dto;

namespace IndicatorGatewayApi.Indicator.Services
{
    [InstancePerRequest]
    internal class ConfigurationV1Service : IConfigurationV1Service
    {
        private readonly IConfigurationApi _configurationApi;

        public ConfigurationV1Service(IConfigurationApi configurationApi)
        {
            _configurationApi = configurationApi;
        }

        public async Task<IndicatorConfigurationV1Dto> Get(string indicatorId)
        {
            var configurationDto = await _configurationApi.GetSettings(indicatorId);
            IndicatorConfigurationV1Dto indicatorConfigurationV1Dto = new IndicatorConfigurationV1Dto
            {
                settings = Mapper.Map<SettingsV1Dto>(configurationDto),
                users = Mapper.Map<List<NorviVia.Dto.Indicator.IndicatorUserV1Dto>>(configurationDto.users)
            };
            return indicatorConfigurationV1Dto;
        }

        public async Task Post(NorviVia.Dto.Indicator.IndicatorConfigurationWithDeviceInfoV1Dto indicatorConfigurationDto)
        {
            // The users list goes to the mapper through the context's Items under the key "users",
            // where a mapping configuration can read it while building the target DTO.
            var dto = Mapper.Map<NorviVia.Dto.Indicator.IndicatorConfigurationWithDeviceInfoV1Dto, IndicatorConfigurationDto>(indicatorConfigurationDto, o => { o.Items["users"] = ((IndicatorConfigurationV1Dto)indicatorConfigurationDto).users; });
            await _configurationApi.Post(dto);
        }
    }

}
