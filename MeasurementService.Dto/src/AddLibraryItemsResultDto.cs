/*
 * Returns two string lists of ids: item ids and licensed item ids.
 */
using System.Collections.Generic;

namespace MeasurementService.Dto
{
    public class AddLibraryItemsResultDto
    {
        public IList<string> ItemIds { get; set; }
        public IList<string> LicensedItemIds { get; set; }
    }
}
