/*
 * Batches several AddMeasurementDto entries; this list itself has no Required check.
 */
using System.Collections.Generic;

namespace MeasurementService.Dto
{
    public class AddMeasurementsDto
    {
        public IList<AddMeasurementDto> Measurements { get; set; }
    }
}
