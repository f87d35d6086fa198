/*
 * Builds the typed command list of a V1 heartbeat response for AutoMapper, turning each JSON
 * command into its typed form, with log commands getting their own subtype.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Newtonsoft.Json.Linq;
using NorviVia.Dto.Indicator;
using RalvoRix.Dto;

namespace IndicatorGatewayApi.Indicator.Converters
{
    public class IndicatorCommandV1Converter : IValueResolver<DynamicHeartbeatResponseDto, HeartbeatResponseV1Dto,
        IList<IndicatorCommandV1Dto>>
    {
        public IList<IndicatorCommandV1Dto> Resolve(DynamicHeartbeatResponseDto source,
            HeartbeatResponseV1Dto destination,
            IList<IndicatorCommandV1Dto> destMember, ResolutionContext context)
        {
            return source.Commands
                .Select(ToTypedCommand)
                .ToList();
        }

        private IndicatorCommandV1Dto ToTypedCommand(JObject obj)
        {
            // The first read only finds Type; log commands are read again from the same JObject so
            // their extra fields survive.
            var command = obj.ToObject<IndicatorCommandV1Dto>();
            return command.Type == IndicatorCommandTypeV1.LogFromDevice
                ? obj.ToObject<LogCommandV1Dto>()
                : command;
        }
    }
}
