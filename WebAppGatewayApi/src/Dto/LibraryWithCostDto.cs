/*
 * Adds the same current value and cost integers to LibraryWithExtendedInfoDto.
 */
using MeasurementService.Dto;

namespace WebAppGatewayApi.Dto
{
    public class LibraryWithCostDto : LibraryWithExtendedInfoDto
    {
        public int CurrentValue { get; set; }

        public int CostToUse { get; set; }
    }
}
