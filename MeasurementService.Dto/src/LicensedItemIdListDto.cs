/*
 * Wraps one list of item id strings under LicencedItemIdList.
 */
using System.Collections.Generic;

namespace MeasurementService.Dto
{
    public class LicensedItemIdListDto
    {
        public IList<string> LicencedItemIdList { get; set; }
    }
}
