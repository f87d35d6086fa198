/*
 * Answers license queries for the standalone app with fixed results: an empty cost object, no
 * per-item costs, and nothing reported as licensed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TenantService.Client;
using TenantService.Dto;

namespace DorriNo.StandaloneApp.Backend.Services
{
    class LicenseService : ILicenseApi
    {
        public Task AddLicensedItems(LicensedItemsDto dto)
        {
            throw new System.NotImplementedException();
        }

        public Task BuyLicensedItems(LicensedItemsDto dto)
        {
            throw new System.NotImplementedException();
        }

        public Task<CostDto> GetCost(LicensedItemsDto dto)
        {
            return Task.FromResult( new CostDto());
        }

        public Task<IEnumerable<CostDto>> GetCostPerItem(string libraryId)
        {
            // Returns an empty sequence whatever the library id.
            return Task.FromResult(Enumerable.Empty<CostDto>());
        }

        public Task<bool> IsLicensed(string libraryId, string licensedItemId)
        {
            // Every library id and item id, including null, gets false.
            return Task.FromResult(false);
        }
    }
}
