/*
 * Web API endpoints for case reports. Each one passes the call to ICaseReportService and then
 * commits two tenant units of work, one for case reports and one for the audit log, so a change
 * and its audit entry are saved in the same request. Every route needs a tenant, which is set once
 * on the class.
 */
using System.Web.Http;
using AuditLogService.Db.Data;
using CaseReportService.Db.Data;
using CaseReportService.Dto;
using CaseReportService.Services;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;

namespace CaseReportService.Controllers
{
    /// <summary>
    /// The case reports of the caller's tenant: the routes of ICaseReportApi (CaseReportService.Client).
    /// </summary>
    [RoutePrefix("api/caseReport")]
    [AuthorizationTenantRequired]
    public class CaseReportController : DorriNoApiController
    {
        private readonly ICaseReportService caseReportService;
        private readonly TenantUnitOfWork<CaseReportDbContext> unitOfWork;
        private readonly TenantUnitOfWork<AuditLogDbContext> auditLogUnitOfWork;

        public CaseReportController(ICaseReportService caseReportService, TenantUnitOfWork<CaseReportDbContext> unitOfWork, TenantUnitOfWork<AuditLogDbContext> auditLogUnitOfWork)
        {
            this.caseReportService = caseReportService;
            this.unitOfWork = unitOfWork;
            this.auditLogUnitOfWork = auditLogUnitOfWork;
        }

        [HttpPost, Route("")]
        public AddCaseReportResultDto AddCaseReport(CaseReportDto caseReportDto)
        {
            var result = caseReportService.AddCaseReport(caseReportDto, GetUserName());
            Save();
            return result;
        }

        [HttpPut, Route("")]
        public UpdateCaseReportResultDto UpdateCaseReport(CaseReportDto caseReportDto)
        {
            // A null result gives a 404 before Save, so nothing the service staged is committed.
            var result = caseReportService.UpdateCaseReport(caseReportDto, GetUserName()) ?? throw NotFoundException("No such case report.");
            Save();
            return result;
        }

        [HttpPost, Route("print")]
        public void PrintCaseReport(string caseReportId)
        {
            if (!caseReportService.PrintCaseReport(caseReportId))
                throw NotFoundException("No such case report.");
            // Only the audit log unit is saved here, so printing commits what the service recorded
            // there and nothing in the case report context.
            auditLogUnitOfWork.SaveChanges();
        }

        [HttpGet, Route("list")]
        public CaseReportInfoListDto GetCaseReportInfoList()
        {
            return new CaseReportInfoListDto { CaseReports = caseReportService.GetCaseReportInfoList() };
        }

        /// <summary>
        /// Without a version: the active report.
        /// </summary>
        [HttpGet, Route("{caseReportId}/{caseReportVersion:int?}")]
        public CaseReportDto GetCaseReport(string caseReportId, int? caseReportVersion = null)
        {
            // This route only reads, so no unit of work is saved.
            return caseReportService.GetCaseReport(caseReportId, caseReportVersion) ?? throw NotFoundException("No such case report.");
        }

        [HttpDelete, Route("{caseReportId}")]
        public void RemoveCaseReport(string caseReportId)
        {
            // False from the service means there is no such report; the route answers 404 and
            // skips Save.
            if (!caseReportService.RemoveCaseReport(caseReportId, GetUserName()))
                throw NotFoundException("No such case report.");
            Save();
        }

        private void Save()
        {
            // Case report changes are saved first. These are separate SaveChanges calls, so if the
            // audit log save throws, the case report save has already happened.
            unitOfWork.SaveChanges();
            auditLogUnitOfWork.SaveChanges();
        }
    }
}
