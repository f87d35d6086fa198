/*
 * Lists, looks up, adds and deletes firmware under api/firmware by forwarding each call to the
 * injected firmware client. Writes are marked for auditing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Audit;
using DorriNo.Common.Web.Validation;
using RalvoRix.Client;
using RalvoRix.Dto;

namespace WebAppGatewayApi.Controllers
{
	[RoutePrefix("api/firmware")]
	public class FirmwareController : DorriNoApiController
	{
		private readonly IFirmwareApi firmwareApi;

		public FirmwareController(IFirmwareApi firmwareApi)
		{
			this.firmwareApi = firmwareApi;
		}


		[HttpGet]
		[Route("")]
		public async Task<IList<FirmwareDto>> GetFirmwares(string minVersion = null)
		{
			// A null minVersion is passed through as is, when the query parameter is omitted.
			return await firmwareApi.GetFirmwares(minVersion);
		}


		[HttpGet]
		[Route("{targetVersion}/required")]
		public async Task<IList<FirmwareDto>> GetRequired(string targetVersion, string currentVersion)
		{
			return await firmwareApi.GetRequired(targetVersion, currentVersion);
		}

		/// <summary>
		/// A numeric segment such as 42 fits both {version} and {id:int}. Web API route precedence
		/// ranks the constrained template first, so 42 is looked up by id, while 1.2.0 is looked up
		/// by version.
		/// </summary>
		[HttpGet]
		[Route("{version}")]
		public async Task<FirmwareDto> GetFirmware(string version)
		{
			return await firmwareApi.GetFirmware(version);
		}

		[HttpGet]
		[Route("{id:int}")]
		public async Task<FirmwareDto> GetFirmware(int id)
		{
			return await firmwareApi.GetFirmware(id);
		}

		[HttpPost]
		[Audit]
		[Route("")]
		[CheckModelForNull]
		public async Task AddFirmware(FirmwareWithFileDto firmware)
		{
			await firmwareApi.AddFirmware(firmware);
		}

		[HttpDelete]
		[Audit]
		[Route("{version}")]
		public async Task DeleteFirmware(string version)
		{
			await firmwareApi.DeleteFirmware(version);
		}
	}
}
