/*
 * Authenticates an indicator by id and password against the authentication client, then adds
 * tenant and server details to the resulting token. The tenant lookup needs the TenantId returned
 * by authentication, so the two calls run in sequence. Server id and name are read from app
 * properties for each response.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Autofac;
using ConfigurationService.Client;
using log4net;
using NorviVia.Dto.Indicator;
using RalvoRix.Client;
using TenantService.Client;

namespace IndicatorGatewayApi.Indicator.Services
{
    [InstancePerRequest]
    internal class IndicatorAuthenticationV1Service : IIndicatorAuthenticationV1Service
    {
        private readonly IIndicatorAuthenticationApi _indicatorAuthenticationApi;
        /// <summary>
        /// A delegate that produces a tenant client from a boolean argument; Authenticate calls it
        /// with true.
        /// </summary>
        private readonly Func<bool, ITenantApi> _tenantApi;
        private readonly ILog _log;
        private readonly AppPropertiesBase _appProperties;
        private readonly HttpRequestMessage _request;

        public IndicatorAuthenticationV1Service(IIndicatorAuthenticationApi indicatorAuthenticationApi, Func<bool, ITenantApi> tenantApi, ILog log, AppPropertiesBase appProperties, HttpRequestMessage request)
        {
            _indicatorAuthenticationApi = indicatorAuthenticationApi;
            _tenantApi = tenantApi;
            _log = log;
            _appProperties = appProperties;
            _request = request;
        }

        public async Task<AuthenticationV1Dto> Authenticate(string indicatorId, string password)
        {
            RalvoRix.Dto.IndicatorAuthenticationDto indicatorAuthenticationDto;
            try
            {
                indicatorAuthenticationDto = await _indicatorAuthenticationApi.Authenticate(indicatorId, password);
            }
            catch (HttpResponseException e)
            {
                _log.Warn($"Failed to authenticate indicator {indicatorId}.", e);
                throw;
            }
            var tenantDto = await _tenantApi(true).GetTenantInfo(indicatorAuthenticationDto.TenantId);
            // Token and TenantId come from authentication, TenantName from the tenant service, and
            // ServerId and ServerName from this server's properties.
            var authenticationResult = new AuthenticationV1Dto
            {
                Token = indicatorAuthenticationDto.Token,
                TenantId = indicatorAuthenticationDto.TenantId,
                TenantName = tenantDto.Name,
                ServerId = _appProperties.GetProperty(AppPropertiesBase.ServerId).StringValue(),
                ServerName = _appProperties.GetProperty(AppPropertiesBase.ServerName).StringValue()
            };
            _log.Info($"Authenticated indicator {indicatorId}.");
            return authenticationResult;
        }

        public string Version()
        {
            return "1.1";
        }
    }
}
