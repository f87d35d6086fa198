/*
 * Forwards a device's command status update to the command client. The V1 DTO is mapped to the
 * backend update DTO and sent under the given command id, with no other processing.
 */
using AutoMapper;
using DorriNo.Common.Autofac;
using NorviVia.Dto.Indicator;
using RalvoRix.Client;
using RalvoRix.Dto;
using System.Net.Http;
using System.Threading.Tasks;

namespace IndicatorGatewayApi.Indicator.Services
{

    [InstancePerRequest]
    internal class IndicatorCommandV1Service : IIndicatorCommandV1Service
    {
        private readonly ICommandApi commandApi;
        private readonly HttpRequestMessage request;

        public IndicatorCommandV1Service(ICommandApi commandApi, HttpRequestMessage request)
        {
            this.commandApi = commandApi;
            this.request = request;
        }

        public async Task UpdateCommandStatus(string commandId, NorviVia.Dto.Indicator.UpdateIndicatorCommandV1Dto updateIndicatorCommandV1Dto)
        {
            // Which fields carry over depends on the AutoMapper configuration for this type pair.
            var updateIndicatorCommandDto = Mapper.Map<NorviVia.Dto.Indicator.UpdateIndicatorCommandV1Dto, UpdateIndicatorCommandDto>(updateIndicatorCommandV1Dto);
            await commandApi.UpdateCommandStatus(commandId, updateIndicatorCommandDto);
        }

        public string Version()
        {
            return "1.0";
        }
    }
}
