using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Validation;
using IndicatorGatewayApi.Indicator.Services;
using IndicatorGatewayApi.Other;
using NorviVia.Dto.Indicator;

namespace IndicatorGatewayApi.Indicator.Controllers
{
    /// <summary>
    /// Command endpoints. Every call resolves a service for the current request through the
    /// injected factory.
    /// </summary>
    [RoutePrefix("api/commands/v1")]
    public class IndicatorCommandV1Controller : DorriNoApiController
    {
        /// <summary>
        /// The factory takes the request message, so each resolved service can depend on that
        /// specific request.
        /// </summary>
        private readonly Func<HttpRequestMessage, IIndicatorCommandV1Service> indicatorCommandV1Service;

        public IndicatorCommandV1Controller(
            Func<HttpRequestMessage, IIndicatorCommandV1Service> indicatorCommandV1Service)
        {
            this.indicatorCommandV1Service = indicatorCommandV1Service;
        }

        /// <summary>
        /// Updates the information about a command.
        /// </summary>
        /// <response code="200">Ok.</response>
        /// <response code="400">Bad request. Body is malformed.</response>
        /// <response code="401">Unauthorized.</response>
        /// <response code="404">Not found.</response>
        /// <response code="500">Internal server error.</response>
        /// <param name="commandId">The id of the command.</param>
        /// <param name="dto">The updated information about the command.</param>
        [HttpPut]
        [Route("{commandId}")]
        [CheckModelForNull]
        [Audit(null)]
        public async Task UpdateCommandStatus(string commandId, UpdateIndicatorCommandV1Dto dto)
        {
            // The route id and the body are passed on unchanged, and any exception from the
            // service propagates.
            await indicatorCommandV1Service(Request).UpdateCommandStatus(commandId, dto);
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
            // The version string comes from the request-bound service, not from this controller.
            return indicatorCommandV1Service(Request).Version();
        }
    }
}
