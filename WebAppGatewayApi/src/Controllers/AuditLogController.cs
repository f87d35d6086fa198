/*
 * Exposes a single GET route, api/auditLog/entries, that awaits the injected audit log client and
 * returns its DTO as the response body.
 */
using System.Threading.Tasks;
using System.Web.Http;
using AuditLogService.Client;
using AuditLogService.Dto;
using Swashbuckle.Swagger.Annotations;

namespace WebAppGatewayApi.Controllers
{
    [RoutePrefix("api/auditLog")]
    public class AuditLogController : ApiController
    {
        private readonly IAuditLogApi _auditLogApi;

        public AuditLogController(IAuditLogApi auditLogApi)
        {
            _auditLogApi = auditLogApi;
        }

        [HttpGet]
        [Route("entries")]
        public async Task<AuditLogDto> GetAuditLogs()
        {
            // There is no conversion or error handling here, so any exception from the client
            // passes straight to the Web API pipeline.
            return await _auditLogApi.GetEntries();
        }
    }
}
