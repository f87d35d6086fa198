/*
 * Exposes a read-only endpoint that fetches the log entries of one indicator, taken from the
 * route, from the injected log API and returns them unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using DorriNo.Common.Web;
using RalvoRix.Client;
using RalvoRix.Dto;

namespace WebAppGatewayApi.Controllers
{
	[RoutePrefix("api/Logs")]
	public class LogController : DorriNoApiController
	{
		private readonly ILogApi logApi;

		public LogController(ILogApi logApi)
		{
			this.logApi = logApi;
		}

		[Route("indicator/{indicatorId}")]
		public async Task<IEnumerable<LogEntryDto>> Get(string indicatorId)
		{
			return await logApi.Get(indicatorId);
		}
	}
}
