/*
 * Batches several per-measurement spectra updates in one list.
 */
using System.Collections.Generic;

namespace MeasurementService.Dto
{
    public class UpdateSpectrasDto
    {
        public List<UpdateSpectraDto> UpdateItems { get; set; }
    }
}
