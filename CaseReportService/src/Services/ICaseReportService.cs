using System.Collections.Generic;
using CaseReportService.Dto;

namespace CaseReportService.Services
{
    /// <summary>
    /// The case reports of the request's tenant. A report is stored once per version (Id, Version); only its newest
    /// version counts, and only while Active. Changes are saved by the caller's units of work (TenantUnitOfWork of
    /// CaseReportDbContext and of AuditLogDbContext).
    /// </summary>
    public interface ICaseReportService
    {
        /// <summary>
        /// The report's Id is kept when given, else made; it gets the next version of that Id.
        /// </summary>
        AddCaseReportResultDto AddCaseReport(CaseReportDto caseReportDto, string userName);

        /// <summary>
        /// Stores the report as the next version of its Id. Null when no report has the Id.
        /// </summary>
        UpdateCaseReportResultDto UpdateCaseReport(CaseReportDto caseReportDto, string userName);

        /// <summary>
        /// False when the report is not active.
        /// </summary>
        bool PrintCaseReport(string caseReportId);

        IList<CaseReportInfoDto> GetCaseReportInfoList();

        /// <summary>
        /// The given version, or without one the active report. Null when there is none.
        /// </summary>
        CaseReportDto GetCaseReport(string caseReportId, int? caseReportVersion);

        /// <summary>
        /// Marks the newest version Deleted. False when the report is not active.
        /// </summary>
        bool RemoveCaseReport(string caseReportId, string userName);
    }
}
