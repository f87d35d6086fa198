/*
 * Wraps the factory library items to add. Required rejects a null list but accepts an empty one.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MeasurementService.Dto
{
    public class AddFactoryLibraryItemsDto
    {
        [Required] public IList<FactoryLibraryItemDto> LibraryItems { get; set; }
    }
}
