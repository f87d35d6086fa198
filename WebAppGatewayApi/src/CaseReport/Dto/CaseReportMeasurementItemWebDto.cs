/*
 * Case report item whose Data holds measurement details, on top of the base item's type and value.
 */
using MeasurementDto = WebAppGatewayApi.Measurement.Dto.MeasurementDetailsWebDto;

namespace WebAppGatewayApi.CaseReport.Dto
{
    public class CaseReportMeasurementItemWebDto : CaseReportItemWebDto
    {
        public MeasurementDto Data { get; set; }
    }
}
