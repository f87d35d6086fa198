using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Web;
using IndicatorGatewayApi.Indicator.Services;
using NorviVia.Dto.Indicator;

namespace IndicatorGatewayApi.Indicator.Controllers
{
    /// <summary>
    /// The controller implements the service interface directly, so its action signatures must
    /// match it.
    /// </summary>
    [RoutePrefix("api/authentication/v1")]
    public class IndicatorAuthenticationV1Controller : DorriNoApiController, IIndicatorAuthenticationV1Service
    {
        /// <summary>
        /// The factory takes the request message, so each call resolves a service for that request.
        /// </summary>
        private readonly Func<HttpRequestMessage, IIndicatorAuthenticationV1Service> _indicatorAuthenticationV1Service;

        public IndicatorAuthenticationV1Controller(
            Func<HttpRequestMessage, IIndicatorAuthenticationV1Service> indicatorAuthenticationV1Service)
        {
            _indicatorAuthenticationV1Service = indicatorAuthenticationV1Service;
        }

        /// <summary>
        /// Checks that the indicator is authenticated. 
        /// </summary>
        /// <returns>Indicator authentication status.</returns>
        /// <response code="200">Ok.</response>
        /// <response code="401">Unauthorized.</response>
        /// <response code="403">Forbidden.</response>
        /// <response code="500">Internal server error.</response>
        [HttpGet]
        [Route("authenticate/{indicatorId}")]
        public Task<AuthenticationV1Dto> Authenticate(string indicatorId, string password)
        {
            // indicatorId binds from the route. The password is not in the route template, so it
            // binds from the query string. The service task is returned without awaiting it.
            return _indicatorAuthenticationV1Service(Request).Authenticate(indicatorId, password);
        }

        /// <summary>
        /// Gets the API version that the indicator must be able to speak with.
        /// </summary>
        /// <returns>API version string.</returns>
        /// <response code="200">Ok.</response>
        /// <response code="401">Unauthorized.</response>
        /// <response code="403">Forbidden.</response>
        /// <response code="500">Internal server error.</response>
        [HttpGet]
        [Route("version")]
        public string Version()
        {
            return _indicatorAuthenticationV1Service(Request).Version();
        }
    }
}
