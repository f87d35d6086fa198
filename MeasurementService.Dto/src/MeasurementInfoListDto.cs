/*
 * Holds measurement summaries together with a Count that is set separately from the list's length.
 */
using System.Collections.Generic;

namespace MeasurementService.Dto
{
    public class MeasurementInfoListDto
    {
        public IList<MeasurementInfoDto> Measurements { get; set; }
        public int Count { get; set; }
    }
}
