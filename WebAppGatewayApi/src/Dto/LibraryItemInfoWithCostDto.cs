/*
 * Extends LibraryItemInfoDto with two integers: the current value and the cost to use.
 */
using MeasurementService.Dto;

namespace WebAppGatewayApi.Dto
{
    public class LibraryItemInfoWithCostDto : LibraryItemInfoDto
    {
        public int CurrentValue { get; set; }

        public int CostToUse { get; set; }
    }
}
