/*
 * Names measurement ids alongside one indicator id. The ids are an IEnumerable, so they can be
 * iterated but not indexed.
 */
using System.Collections.Generic;

namespace MeasurementService.Dto
{
    public class AddMeasurementIdsDto
    {
        public IEnumerable<string> MeasurementIds { get; set; }
        public string IndicatorId { get; set; }
    }
}
