/*
 * Lists the library item ids to remove. Required rejects a null list but accepts an empty one.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MeasurementService.Dto
{
    public class RemoveLibraryItemsDto
    {
        [Required]
        public IList<string> LibraryItemIds { get; set; }

    }
}
