using System.Threading.Tasks;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;
using WindowsLogService.Dto;

namespace WebAppGatewayApi.Controllers
{
    /// <summary>
    /// Derives from ApiController directly, not DorriNoApiController, and relays the service's log
    /// list unchanged.
    /// </summary>
    [RoutePrefix("api/winlogs")]
    public class WindowsLogController : ApiController
    {
        private readonly IWindowsLogApi _windowsLogApi;

        public WindowsLogController(IWindowsLogApi windowsLogApi)
        {
            _windowsLogApi = windowsLogApi;
        }

        [HttpGet]
        [Route("list")]
        public async Task<WindowsLogEntryListDto> GetWindowsLogs()
        {
            return await _windowsLogApi.Get();
        }

    }
}
