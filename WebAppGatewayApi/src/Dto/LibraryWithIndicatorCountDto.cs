/*
 * Adds an integer indicator count to LibraryWithExtendedInfoDto.
 */
using MeasurementService.Dto;

namespace WebAppGatewayApi.Dto
{
    public class LibraryWithIndicatorCountDto : LibraryWithExtendedInfoDto
    {
        public int IndicatorCount { get; set; }
    }
}
