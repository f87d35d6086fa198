/*
 * HTTP endpoints that pass audit log entries to IAuditLogService and wrap the results in DTOs. The
 * controller commits the tenant unit of work itself only for updates, because the service saves
 * new entries on its own and leaves updates to its caller.
 */
using System.Web.Http;
using AuditLogService.Db.Data;
using AuditLogService.Dto;
using AuditLogService.Services;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;

namespace AuditLogService.Controllers
{
    /// <summary>
    /// The audit log of the caller's tenant: the routes of IAuditLogApi (AuditLogService.Client). Entries come also
    /// without a token (AuditAttribute's client sends none for an anonymous call); only a
    /// tenant's user reads them.
    /// </summary>
    [RoutePrefix("api/auditLog")]
    public class AuditLogController : DorriNoApiController
    {
        private readonly IAuditLogService auditLogService;
        private readonly TenantUnitOfWork<AuditLogDbContext> unitOfWork;

        public AuditLogController(IAuditLogService auditLogService, TenantUnitOfWork<AuditLogDbContext> unitOfWork)
        {
            this.auditLogService = auditLogService;
            this.unitOfWork = unitOfWork;
        }

        [HttpPost, Route("entry")]
        public AddEntryResultDto AddEntry(EntryDto entryDto)
        {
            return new AddEntryResultDto { Entry = auditLogService.AddEntry(entryDto) };
        }

        [HttpPut, Route("entry")]
        public UpdateEntryResultDto UpdateEntry(EntryDto entryDto)
        {
            // A missing entry ends in a 404 before SaveChanges, so nothing is committed for it.
            var entry = auditLogService.UpdateEntry(entryDto) ?? throw NotFoundException("No such audit log entry.");
            // Without this call, the new version, times and scope rows that the service staged
            // would be lost.
            unitOfWork.SaveChanges();
            return new UpdateEntryResultDto { Entry = entry };
        }

        /// <summary>
        /// Reading needs a tenant on the caller's authorization; adding and updating do not.
        /// </summary>
        [AuthorizationTenantRequired, HttpGet, Route("entries")]
        public AuditLogDto GetEntries()
        {
            return new AuditLogDto { Entries = auditLogService.GetEntries() };
        }

        [AuthorizationTenantRequired, HttpGet, Route("entry/{entryId:int}")]
        public EntryDto GetEntry(int entryId)
        {
            return auditLogService.GetEntry(entryId) ?? throw NotFoundException("No such audit log entry.");
        }
    }
}
