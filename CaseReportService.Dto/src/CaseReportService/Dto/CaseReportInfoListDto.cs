/*
 * Wraps a list of case report summaries; CaseReports is null until assigned.
 */
using System.Collections.Generic;

namespace CaseReportService.Dto
{
    public class CaseReportInfoListDto
    {
        public IList<CaseReportInfoDto> CaseReports { get; set; }
    }
}
