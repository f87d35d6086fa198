/*
 * Turns a device heartbeat into the backend heartbeat DTO and adds facts the device cannot supply:
 * a fallback paired server id, a UTC server timestamp and the caller's IP. It then maps the
 * backend's response back to the V1 shape. The current HTTP request is injected so the client
 * address can be read from its OWIN context.
 */
using AutoMapper;
using DorriNo.Common.Autofac;
using ConfigurationService.Client;
using log4net;
using Microsoft.Owin;
using NorviVia.Dto.Indicator;
using RalvoRix.Client;
using RalvoRix.Dto;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace IndicatorGatewayApi.Indicator.Services
{
    [InstancePerRequest]
    internal class HeartbeatV1Service : IIHeartbeatV1Service
    {
        private readonly IHeartbeatApi heartbeatApi;
        private readonly HttpRequestMessage request;
        private readonly AppPropertiesBase appProperties;
        private readonly ILog log;

        public HeartbeatV1Service(IHeartbeatApi heartbeatApi, HttpRequestMessage request, AppPropertiesBase appProperties, ILog log)
        {
            this.heartbeatApi = heartbeatApi;
            this.request = request;
            this.appProperties = appProperties;
            this.log = log;
        }

        public async Task<HeartbeatResponseV1Dto> Heartbeat(HeartbeatV1Dto heartbeatV1Dto)
        {
            var heartbeatDto = Mapper.Map<HeartbeatV1Dto, HeartbeatDto>(heartbeatV1Dto);
            // A device that sends no paired server id is treated as paired with this server, whose
            // id comes from app properties.
            if (heartbeatDto.PairedServerId == null)
            {
                log.Debug($"Device {heartbeatDto.IndicatorId} does not support pairing.");
                heartbeatDto.PairedServerId = appProperties.GetProperty(AppPropertiesBase.ServerId).StringValue();
            }
            heartbeatDto.ServerTimestamp = DateTime.UtcNow;
            heartbeatDto.ExternalIpAddress = GetClientIp();
            // The device reports only a flag, which becomes a timestamp equal to the server
            // timestamp set above. This step must therefore run after that assignment.
            if (heartbeatV1Dto.FactoryResetPerformed)
            {
                heartbeatDto.FactoryResetPerformed = heartbeatDto.ServerTimestamp;
            }
            var heartbeatResponse = await heartbeatApi.Heartbeat(heartbeatDto);
            return Mapper.Map<DynamicHeartbeatResponseDto, HeartbeatResponseV1Dto>(heartbeatResponse);
        }

        public string Version()
        {
            return "1.0";
        }

        private string GetClientIp()
        {
            return request.GetOwinContext().Request.RemoteIpAddress;
        }
    }
}
