/*
 * Declares the HTTP contract for case reports as a RestEase interface. Each method maps to a verb
 * and a route under /api/caseReport, and the generated client sends the DTOs as request bodies and
 * fills route segments from path parameters.
 */
using CaseReportService.Dto;
using RestEase;
using System.Threading.Tasks;

namespace CaseReportService.Client
{
    public interface ICaseReportApi
    {
        [Post("/api/caseReport")]
        Task<AddCaseReportResultDto> AddCaseReport([Body]CaseReportDto caseReportDto);
        [Put("/api/caseReport")]
        Task<UpdateCaseReportResultDto> UpdateCaseReport([Body]CaseReportDto caseReportDto);
        /// <summary>
        /// caseReportId has no attribute, so RestEase sends it as a query parameter, not in the
        /// body or path.
        /// </summary>
        [Post("/api/caseReport/print")]
        Task PrintCaseReport(string caseReportId);
        [Get("/api/caseReport/list")]
        Task<CaseReportInfoListDto> GetCaseReportInfoList();
        [Get("/api/caseReport/{caseReportId}/{caseReportVersion}")]
        Task<CaseReportDto> GetCaseReport([Path]string caseReportId, [Path]int? caseReportVersion = null);
        [Delete("/api/caseReport/{caseReportId}")]
        Task RemoveCaseReport([Path]string caseReportId);
    }
}
