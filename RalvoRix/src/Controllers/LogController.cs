/*
 * Web API endpoints under api/Logs for reading and posting an indicator's logs; each carries
 * IndicatorRequired, so the indicator's existence is checked before the body runs. Get maps the
 * stored entries to DTOs. Post maps the incoming entries, passes them to the log service with the
 * file id, position and caller's name, and then commits through SaveChanges. PostDebug stores the
 * raw request body as a blob and then raises a tenant event that names the blob path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using AuditLogService.Db;
using AuditLogService.Db.Data;
using AuditLogService.Services;
using AutoMapper;
using BlobRepositoryService.Client;
using DorriNo.Common.Audit;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;
using EventService.Client;
using log4net;
using RalvoRix.Attributes;
using RalvoRix.Db;
using RalvoRix.Db.Data;
using RalvoRix.Dto;
using RalvoRix.Services;
using AuditLogUnitOfWork = DorriNo.Common.Db.IUnitOfWork<AuditLogService.Db.Data.AuditLogDbContext>;
using NorviViaUnitOfWork = DorriNo.Common.Db.IUnitOfWork<RalvoRix.Db.NorviViaDbContext>;


namespace RalvoRix.Controllers
{
    [AuthorizationTenantRequired]
    [RoutePrefix("api/Logs")]
    public class LogController : DorriNoApiController
    {
        private readonly ILogService logService;
        private readonly IBlobRepositoryClient blobRepositoryClient;
        private readonly ILog log;
        private readonly NorviViaUnitOfWork unitOfWork;
        private readonly IEventClient eventClient;
        private readonly AuditLogUnitOfWork auditLogUnitOfWork;
        private readonly IAuditLogService auditLogService;
        private readonly IAuditContext auditContext;

        public LogController(ILogService logService, IBlobRepositoryClient blobRepositoryClient, ILog log,
            NorviViaUnitOfWork unitOfWork, IEventClient eventClient, AuditLogUnitOfWork auditLogUnitOfWork,
            IAuditLogService auditLogService, IAuditContext auditContext)
        {
            this.logService = logService;
            this.blobRepositoryClient = blobRepositoryClient;
            this.log = log;
            this.unitOfWork = unitOfWork;
            this.eventClient = eventClient;
            this.auditLogUnitOfWork = auditLogUnitOfWork;
            this.auditContext = auditContext;
            this.auditLogService = auditLogService;
        }

        /// <summary>
        /// The audit entry is written only when the audit context holds one. The audit unit of work
        /// is saved before the main one, so if the main save throws, the audit changes are already
        /// committed.
        /// </summary>
        private void SaveChanges()
        {
            if (auditContext.Entry != null)
            {
                auditLogService.UpdateEntry(auditContext.Entry);
                auditLogUnitOfWork.SaveChanges();
            }

            unitOfWork.SaveChanges();
        }

        /// <summary>
        /// Gets the log from Indicator. If log does not exist returns empty list.
        /// </summary>
        /// <param name="indicatorId">Jalmetix Indicator Id (MAC Address).</param>
        /// <returns>List of log entries.</returns>
        [IndicatorRequired]
        [Route("indicator/{indicatorId}")]
        public IList<LogEntryDto> Get(string indicatorId)
        {
            var logEntries = logService.GetLogEntries(indicatorId);
            return Mapper.Map<IList<LogEntryDto>>(logEntries);
        }

        /// <summary>
        /// Posts the log from Indicator.
        /// </summary>
        /// <param name="indicatorId">Jalmetix Indicator Id (MAC Address).</param>
        /// <param name="log">File Id and log data.</param>
        [IndicatorRequired]
        [Route("indicator/{indicatorId}")]
        public void Post(string indicatorId, [FromBody] NewLogDto log)
        {
            // The body must bind to a non-null NewLogDto, because its Log list is read here before
            // anything else happens.
            var logData = Mapper.Map<IList<LogEntry>>(log.Log);
            logService.AddLog(indicatorId, logData, log.FileId, log.Position, GetUserName());
            // AddLog only stages its changes; nothing is stored until this commit runs.
            SaveChanges();
        }

        /// <summary>
        /// Posts a debug log from the indicator to a blob.
        /// </summary>
        [IndicatorRequired]
        [HttpPost]
        [Route("debug/{indicatorId}/{logId}")]
        public async Task PostDebug(string indicatorId, string logId)
        {
            log.Info($"Posting debug logs for {indicatorId}");
            // The debug log is the raw body, read whole into memory rather than bound to a
            // parameter.
            var debugLog = await Request.Content.ReadAsByteArrayAsync();

            // Route values are inserted as they are; for example, indicatorId "A1" and logId "7"
            // give "debugLogs/A1/7".
            var path = $"debugLogs/{indicatorId}/{logId}";

            // The blob goes under the default tenant, while the event below is raised as a tenant
            // event.
            await blobRepositoryClient.PutBlob(debugLog, Repository.DefaultTenant, path, false);

            // Runs only after PutBlob completes; if the upload throws, no event is raised.
            eventClient.TenantEvent(EventType.DeviceDeubLogs, path, "DeviceDebugLogs", indicatorId);
        }
    }
}
