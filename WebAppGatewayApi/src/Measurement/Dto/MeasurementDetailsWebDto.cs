/*
 * Bundles a measurement with its points, its result matches with their library items, the
 * per-match point lists, the mixture points and the default match library item id. It is mapped by
 * name from the service's MeasurementDetailsDto.
 */
using System.Collections.Generic;
using MeasurementService.Dto;

namespace WebAppGatewayApi.Measurement.Dto
{
    public class MeasurementDetailsWebDto
    {
        public MeasurementWebDto MeasurementData { get; set; }
        public IList<PointDto> Points { get; set; }
        public IList<MeasurementResultMatchWithLibraryItemDto> Matches { get; set; }
        public IList<IList<PointDto>> MatchPoints { get; set; }
        public IList<PointDto> MixturePoints { get; set; }
        public string DefaultMatchLibraryItemId { get; set; }
    }
}
