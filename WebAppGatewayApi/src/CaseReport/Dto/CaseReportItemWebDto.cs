/*
 * Base case report item holding a type from the service and a string value; the image capture and
 * measurement subclasses add Data.
 */
using CaseReportService.Dto;

namespace WebAppGatewayApi.CaseReport.Dto
{
    public class CaseReportItemWebDto
    {
        public CaseReportItemType ItemType { get; set; }
        public string ItemValue { get; set; }
    }
}
