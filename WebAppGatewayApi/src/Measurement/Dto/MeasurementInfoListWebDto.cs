/*
 * List of measurement summaries with a separate Count, mapped by name from MeasurementInfoListDto.
 */
using System.Collections.Generic;

namespace WebAppGatewayApi.Measurement.Dto
{
    public class MeasurementInfoListWebDto
    {
        public IList<MeasurementInfoWebDto> Measurements { get; set; }
        public int Count { get; set; }
    }
}
