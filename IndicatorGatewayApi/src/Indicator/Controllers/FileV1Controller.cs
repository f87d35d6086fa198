/*
 * Serves a file download whose source is chosen by the id prefix. Ids starting with "fw:" go whole
 * to the firmware service, and the stream it returns is sent as octet-stream. For ids starting
 * with "file:", the rest is parsed as an integer and fetched through the file API, whose content
 * is relayed. The id is added to the audit entry first. Any other prefix, or a known prefix that
 * yields no file, ends in a not-found exception.
 */
using System;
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
using RalvoRix.Client;

namespace IndicatorGatewayApi.Indicator.Controllers
{
    /// <responseheader name="Content-Type">application/octet-stream</responseheader>
    [RoutePrefix("api/files/v1")]
    public class FileV1Controller : DorriNoApiController
    {
        private readonly IFileApi fileApi;
        private readonly IFirmwareV1Service firmwareService;
        private readonly DorriNo.Common.Audit.IAuditContext auditContext;

        public FileV1Controller(IFileApi fileApi, IFirmwareV1Service firmwareService,
            DorriNo.Common.Audit.IAuditContext auditContext)
        {
            this.fileApi = fileApi;
            this.firmwareService = firmwareService;
            this.auditContext = auditContext;
        }

        /// <summary>
        /// Get file by id. Returns file as a stream.
        /// </summary>
        /// <param name="fileId">The id of the file.</param>
        /// <response code="200">Ok.</response>
        /// <response code="401">Unauthorized.</response>
        /// <response code="404">File is not found.</response>
        [Route("{fileId}")]
        [Audit("GetFile")]
        public async Task<HttpResponseMessage> Get(string fileId)
        {
            auditContext.Entry?.AddEntity(Types.FileId, fileId);
            HttpResponseMessage result = null;
            if (fileId.StartsWith("fw:")) // This is a firmware file
            {
                try
                {
                    var firmwareStream = await firmwareService.GetFirmwareFile(fileId);
                    result = new HttpResponseMessage(HttpStatusCode.OK);
                    // Rewinds the stream so the body starts at its first byte. Any exception in
                    // this block, including one from a stream that cannot seek, leaves result null
                    // and ends in the not-found below.
                    firmwareStream.Position = 0;
                    result.Content = new StreamContent(firmwareStream);
                    result.Content.Headers.ContentType =
                        new MediaTypeHeaderValue("application/octet-stream");
                }
                catch (Exception)
                {
                    //Ignore exception.
                }
            }
            else if (fileId.StartsWith("file:"))
            {
                int fileIdValue;
                // Substring(5) drops the five-character "file:" prefix, so "file:42" asks for 42.
                // A non-integer tail such as "file:abc" leaves result null.
                if (int.TryParse(fileId.Substring(5), out fileIdValue))
                {
                    var responseMessage = await fileApi.Get(fileIdValue);
                    // The reply is always 200 and carries the upstream content together with its
                    // content headers.
                    result = new HttpResponseMessage(HttpStatusCode.OK)
                    { Content = responseMessage.Content };
                }
            }
            else
            {
                throw NotFoundException($"Unknown file type: {fileId}");
            }

            // Reached with null when the firmware lookup threw or the file id was not an integer.
            if (result == null) // Valid type but no file.
            {
                throw NotFoundException($"No file: {fileId}");
            }

            return result;
        }
    }
}
