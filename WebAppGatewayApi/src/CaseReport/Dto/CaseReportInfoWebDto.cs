/*
 * Summary of one case report, with its id, tag, time and description but without its item list.
 */
using System;

namespace WebAppGatewayApi.CaseReport.Dto
{
    public class CaseReportInfoWebDto
    {
        public string Id { get; set; }
        public string Tag { get; set; }
        public DateTime Time { get; set; }
        public string Description { get; set; }
    }
}
