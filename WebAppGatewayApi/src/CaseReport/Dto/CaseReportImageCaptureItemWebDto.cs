/*
 * Case report item whose Data holds an image capture, on top of the base item's type and value.
 */
using ImageCaptureDto = WebAppGatewayApi.ImageCapture.Dto.ImageCaptureWebDto;

namespace WebAppGatewayApi.CaseReport.Dto
{
    public class CaseReportImageCaptureItemWebDto : CaseReportItemWebDto
    {
        public ImageCaptureDto Data { get; set; }
    }
}
