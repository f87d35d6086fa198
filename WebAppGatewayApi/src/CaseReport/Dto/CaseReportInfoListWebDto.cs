/*
 * Wraps a list of case report summaries for the web API.
 */
using System.Collections.Generic;

namespace WebAppGatewayApi.CaseReport.Dto
{
    public class CaseReportInfoListWebDto
    {
        public IList<CaseReportInfoWebDto> CaseReports { get; set; }
    }
}
