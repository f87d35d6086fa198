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
    /// Log endpoints use a single injected service rather than a per-request factory.
    /// </summary>
    [RoutePrefix("api/logs/v1")]
    public class LogV1Controller : DorriNoApiController
    {
        private readonly ILogV1Service logV1Service;

        public LogV1Controller(ILogV1Service logV1Service)
        {
            this.logV1Service = logV1Service;
        }

        /// <summary>
        /// Sends a log entry.
        /// </summary>
        /// <response code="200">Ok.</response>
        /// <response code="400">Bad request. Body is malformed.</response>
        /// <response code="401">Unauthorized.</response>
        /// <response code="403">Forbidden.</response>
        /// <response code="500">Internal server error.</response>
        /// <param name="indicatorId">The id of the indicator.</param>
        /// <param name="log">The log entry.</param>
        [Route("indicator/{indicatorId}")]
        [Audit("PostNewLog")]
        [CheckModelForNull]
        public async Task Post(string indicatorId, [FromBody] NewLogV1Dto log)
        {
            // indicatorId comes from the route and the log entry from the request body.
            await logV1Service.Post(indicatorId, log);
        }

        /// <summary>
        /// Sends debug information related to a specified log entry.
        /// </summary>
        /// <response code="200">Ok.</response>
        /// <response code="400">Bad request. Body is malformed.</response>
        /// <response code="401">Unauthorized.</response>
        /// <response code="403">Forbidden.</response>
        /// <response code="500">Internal server error.</response>
        /// <param name="indicatorId">The id of the indicator.</param>
        /// <param name="logId">The id of the log entry.</param>
        [HttpPost]
        [Route("debug/{indicatorId}/{logId}")]
        [Audit("PostDebug")]
        public async Task PostDebug(string indicatorId, string logId)
        {
            // The debug payload is the raw request body, read whole into memory and not
            // model-bound. An empty body gives an empty array.
            var bytes = await Request.Content.ReadAsByteArrayAsync();
            await logV1Service.PostDebug(indicatorId, logId, bytes);
        }
    }
}
