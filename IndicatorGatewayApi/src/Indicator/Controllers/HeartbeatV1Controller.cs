using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Validation;
using IndicatorGatewayApi.Indicator.Services;
using NorviVia.Dto.Indicator;

namespace IndicatorGatewayApi.Indicator.Controllers
{
    /// <summary>
    /// The controller also implements IIHeartbeatV1Service, so its public actions must keep that
    /// interface's signatures.
    /// </summary>
    [RoutePrefix("api/heartbeat/v1")]
    public class HeartbeatV1Controller : DorriNoApiController, IIHeartbeatV1Service
    {
        /// <summary>
        /// The factory takes the request message, so each call gets a service bound to the current
        /// request.
        /// </summary>
        private readonly Func<HttpRequestMessage, IIHeartbeatV1Service> heartbeatV1Service;

        public HeartbeatV1Controller(
            Func<HttpRequestMessage, IIHeartbeatV1Service> heartbeatV1Service)
        {
            this.heartbeatV1Service = heartbeatV1Service;
        }

        /// <summary>
        /// The indicator can send a heartbeat and the service will respond with the
        /// current operational status of the system.
        /// </summary>
        /// <response code="200">Ok.</response>
        /// <response code="400">Bad request. Body is malformed.</response>
        /// <response code="401">Unauthorized.</response>
        /// <response code="500">Internal server error.</response>
        [HttpPost]
        [CheckModelForNull]
        [Route("")]
        public async Task<HeartbeatResponseV1Dto> Heartbeat(HeartbeatV1Dto heartbeatV1Dto)
        {
            // A blank or whitespace serial is normalized to null, so the service sees a single
            // "absent" value. For example, "  " becomes null.
            if (string.IsNullOrWhiteSpace(heartbeatV1Dto.OemSerialNumber))
            {
                heartbeatV1Dto.OemSerialNumber = null;
            }

            var result = await heartbeatV1Service(Request).Heartbeat(heartbeatV1Dto);
            return result;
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
            return heartbeatV1Service(Request).Version();
        }
    }
}
