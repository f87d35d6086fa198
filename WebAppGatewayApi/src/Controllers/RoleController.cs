/*
 * Accepts a role from the request body and forwards it to the authorization role API, returning no
 * content of its own once that call completes.
 */
using System.Threading.Tasks;
using System.Web.Http;
using AuthorizationService.Client;
using AuthorizationService.Dto;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Audit;

namespace WebAppGatewayApi.Controllers
{
	[RoutePrefix("api/roles")]
	public class RoleController : DorriNoApiController
	{
		private readonly IRoleApi roleApi;		

		public RoleController(IRoleApi roleApi)
		{			
			this.roleApi = roleApi;
		}

		[HttpPost]
		[Route("")]
		[Audit]
		public async Task AddRole(RoleDto role)
		{
			await this.roleApi.AddRole(role);			
		}
	}
}
