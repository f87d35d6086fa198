/*
 * Reads and updates indicators under api/indicators and triggers device actions. Queries and
 * upgrades go to the indicator client. Reboot and debug-log requests are sent as commands through
 * the command client. Info results are mapped with the static AutoMapper configuration, and every
 * state-changing action is audited under its own name.
 */
using System.Threading.Tasks;
using System.Web.Http;
using WebAppGatewayApi.Indicators.Dto;
using AutoMapper;
using System.Collections.Generic;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Audit;
using RalvoRix.Client;
using RalvoRix.Dto;

namespace WebAppGatewayApi.Controllers
{
	[RoutePrefix("api/indicators")]
	public class IndicatorController : DorriNoApiController
	{
		private readonly IIndicatorApi indicatorApi;
		private readonly ICommandApi commandApi;

		public IndicatorController(
			IIndicatorApi indicatorApi,
			ICommandApi commandApi)
		{
			this.indicatorApi = indicatorApi;
			this.commandApi = commandApi;
		}

		/// <summary>
		/// No verb attribute is set here, so Web API infers GET from the "Get" name prefix, as it
		/// does for Get and POST for Post below.
		/// </summary>
		[Route("info/")]
		public async Task<IEnumerable<IndicatorInfoWebDto>> GetInfo()
		{
			var indicators = await indicatorApi.GetInfo(null);
			// Mapper.Map throws if no map from the client's info type to IndicatorInfoWebDto has
			// been configured.
			return Mapper.Map<IEnumerable<IndicatorInfoWebDto>>(indicators);
		}

		[Route("info/{idList}")]
		public async Task<IEnumerable<IndicatorInfoWebDto>> GetInfo(string idList)
		{
			var indicators = await indicatorApi.GetInfo(idList);
			return Mapper.Map<IEnumerable<IndicatorInfoWebDto>>(indicators);
		}

		[Route("{indicatorId}")]
		public async Task<IndicatorDto> Get(string indicatorId)
		{
			return await indicatorApi.Get(indicatorId);
		}

		[Route("{indicatorId}")]
		[Audit("UpdateIndicator")]
		public async Task Post(string indicatorId, [FromBody] UpdateIndicatorDto updatedIndicator)
		{
			await indicatorApi.Post(indicatorId, updatedIndicator);
		}

		[HttpPost]
		[Route("{indicatorId}/reboot")]
		[Audit("RebootIndicator")]
		public async Task Reboot(string indicatorId)
		{
			// Each command targets exactly one indicator and is sent with IsSystemCommand false.
			await commandApi.Post(new NewIndicatorCommandDto
			{
				Indicators = new[] { indicatorId },
				Type = IndicatorCommandType.RebootDevice,
				IsSystemCommand = false
			});
		}

		[HttpPost]
		[Route("{indicatorId}/debugLog")]
		[Audit("RequestIndicatorDebugLogs")]
		public async Task RequestDebugLogs(string indicatorId)
		{
			await commandApi.Post(new NewIndicatorCommandDto
			{
				Indicators = new[] { indicatorId },
				Type = IndicatorCommandType.DebugLogsFromDevice,
				IsSystemCommand = false
			});
		}

		[Route("{indicatorId}/upgrade")]
		[Audit("UpgradeIndicator")]
		[HttpGet]
		public async Task Upgrade(string indicatorId, string version)
		{
			await indicatorApi.Upgrade(indicatorId, version);
		}

		/// <summary>
		/// filePath binds to a single route segment, so a value containing an unencoded slash will
		/// not match this route.
		/// </summary>
		[Route("{indicatorId}/sendFile/{filePath}")]
		[Audit("SendFileToIndicator")]
		[HttpPost]
		public async Task SendFile(string indicatorId, string filePath)
		{
			await indicatorApi.SendFile(indicatorId, filePath);
		}
	}
}
