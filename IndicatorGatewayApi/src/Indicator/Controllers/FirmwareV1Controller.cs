/*
 * Returns the firmware stream for a version as an octet-stream download, after recording the
 * version in the audit entry under the file-id type. Unlike the file endpoint, this action does
 * not catch exceptions from the firmware service, so they pass out of it.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using static AuditLogService.Db.Data.Entity;
using AuditLogService.Extensions;
using DorriNo.Common.Web;
using IndicatorGatewayApi.Indicator.Services;
using IndicatorGatewayApi.Other;

namespace IndicatorGatewayApi.Indicator.Controllers
{
    /// <responseheader name="Content-Type">application/octet-stream</responseheader>
    [RoutePrefix("api/firmware/v1")]
    public class FirmwareV1Controller : DorriNoApiController
    {
        private readonly IFirmwareV1Service firmwareService;
        private readonly DorriNo.Common.Audit.IAuditContext auditContext;

        public FirmwareV1Controller(IFirmwareV1Service firmwareService, DorriNo.Common.Audit.IAuditContext auditContext)
        {
            this.firmwareService = firmwareService;
            this.auditContext = auditContext;
        }

        /// <summary>
        /// Get Firmware file by version. Returns file as a stream.
        /// </summary>
        /// <param name="version">Firmware version of the file.</param>
        /// <response code="200">Ok.</response>
        /// <response code="401">Unauthorized.</response>
        /// <response code="404">Version is not found.</response>
        [HttpGet]
        [Route("{version}")]
        [Audit(null)]
        public async Task<HttpResponseMessage> GetFirmwareFile(string version)
        {
            // The version is recorded under the same FileId type the file endpoint uses, and only
            // when an audit entry exists.
            auditContext.Entry?.AddEntity(Types.FileId, version);
            var result = new HttpResponseMessage(HttpStatusCode.OK);
            var firmware = await firmwareService.GetFirmwareFile(version);
            // Rewinds before wrapping so the body starts at the beginning. A stream that cannot
            // seek throws here.
            firmware.Position = 0;
            result.Content = new StreamContent(firmware);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

            return result;
        }
    }
}
