/*
 * Lists the ids of licensed items within one library; the list stays null until assigned.
 */
using System.Collections.Generic;

namespace TenantService.Dto
{
    public class LicensedItemsDto
    {
        public IList<string> LicensedItemIds { get; set; }
        public string LibraryId { get; set; } 
    }
}
