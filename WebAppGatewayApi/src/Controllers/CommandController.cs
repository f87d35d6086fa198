/*
 * Exposes read-only endpoints under api/commands that return an indicator's command records. Route
 * and query values are forwarded unchanged to the command client.
 */
using DorriNo.Common.Web;
using RalvoRix.Client;
using RalvoRix.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;

namespace WebAppGatewayApi.Controllers
{
    [RoutePrefix("api/commands")]
    public class CommandController : DorriNoApiController
    {
        private readonly ICommandApi commandApi;

        public CommandController(ICommandApi commandApi)
        {
            this.commandApi = commandApi;
        }

        [Route("indicator/{indicatorId}")]
        public async Task<IEnumerable<IndicatorCommandDto>> Get(string indicatorId, [FromUri]DateTime? fromDate = null,
            [FromUri]DateTime? toDate = null, [FromUri]int? length = null)
        {
            return await commandApi.Get(indicatorId, fromDate, toDate, length);
        }

        /// <summary>
        /// Calls the client's status overload of Get instead of the date-range one. The status
        /// segment of the URL is bound to the IndicatorCommandStatus enum.
        /// </summary>
        [Route("indicator/{indicatorId}/{status}")]
        public async Task<IEnumerable<IndicatorCommandDto>> GetFromStatus(string indicatorId, IndicatorCommandStatus status)
        {
            return await commandApi.Get(indicatorId, status);
        }
    }
}
