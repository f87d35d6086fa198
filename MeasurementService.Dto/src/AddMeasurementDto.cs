/*
 * Pairs one measurement with its library items. Both are Required, so a null value fails
 * validation but an empty list passes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MeasurementService.Dto
{
    public class AddMeasurementDto
    {
        [Required]
        public MeasurementDto ResultEntry { get; set; }
        [Required]
        public IList<LibraryItemDto> LibraryItems { get; set; }
    }
}
