// Stand-in for the TenantService: the routes of TenantService.Client's ITenantApi and ILicenseApi that the project calls.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using TenantService.Dto;

namespace TenantService
{
    [RoutePrefix("api/tenants")]
    public class TenantsController : ApiController
    {
        private static List<TenantDto> Tenants => Program.Tenants;

        private TenantDto Find(string tenant) => Tenants.FirstOrDefault(t => t.Id == tenant)
            ?? throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, $"No tenant {tenant}."));

        private static TenantInfoDto Info(TenantDto t) => new TenantInfoDto { Id = t.Id, Name = t.Name, Level = t.Level };

        [HttpGet, Route("info")]
        public IEnumerable<TenantInfoDto> GetTenantInfos()
        {
            lock (Tenants) return Tenants.Select(Info).ToArray();
        }

        [HttpGet, Route("{tenant}")]
        public TenantDto GetTenant(string tenant)
        {
            lock (Tenants) return Find(tenant);
        }

        [HttpGet, Route("{tenant}/info")]
        public TenantInfoDto GetTenantInfo(string tenant)
        {
            lock (Tenants) return Info(Find(tenant));
        }

        [HttpGet, Route("{tenant}/level")]
        public TenantLevel GetTenantLevel(string tenant)
        {
            lock (Tenants) return Find(tenant).Level;
        }

        [HttpGet, Route("{tenantId}/balance")]
        public BalanceDto GetTenantBalance(string tenantId)
        {
            lock (Tenants) Find(tenantId);
            return new BalanceDto { Balance = Billing.Balance };
        }
    }

    /// <summary>Keeps the licensed items of each library, one credit each; with no credits (unpaid) buying is refused.</summary>
    [RoutePrefix("api/license")]
    public class LicenseController : ApiController
    {
        /// <summary>The licensed item ids of each library; every use is under lock (Licensed).</summary>
        private static readonly Dictionary<string, HashSet<string>> Licensed = new Dictionary<string, HashSet<string>>();

        private static HashSet<string> Items(string libraryId) =>
            Licensed.TryGetValue(libraryId ?? "", out var items) ? items : Licensed[libraryId ?? ""] = new HashSet<string>();

        [HttpPost, Route("")]
        public void AddLicensedItems([FromBody] LicensedItemsDto dto)
        {
            lock (Licensed) Items(dto?.LibraryId).UnionWith(dto?.LicensedItemIds ?? new string[0]);
        }

        [HttpPut, Route("buy")]
        public void BuyLicensedItems([FromBody] LicensedItemsDto dto)
        {
            lock (typeof(Billing))
            {
                var cost = dto?.LicensedItemIds?.Count ?? 0;
                if (Billing.Balance < cost)
                {
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.PaymentRequired, $"Insufficient credits. Balance: {Billing.Balance}, cost: {cost}."));
                }
                Billing.Balance -= cost;
            }
        }

        [HttpPost, Route("cost")]
        public CostDto GetCost([FromBody] LicensedItemsDto dto) =>
            new CostDto { ObjectId = dto?.LibraryId, CostToUse = dto?.LicensedItemIds?.Count ?? 0 };

        [HttpGet, Route("costPerItem")]
        public IEnumerable<CostDto> GetCostPerItem(string libraryId)
        {
            lock (Licensed) return Items(libraryId).Select(id => new CostDto { ObjectId = id, CostToUse = 1 }).ToArray();
        }

        [HttpGet, Route("isLicensed")]
        public bool IsLicensed(string libraryId, string licensedItemId)
        {
            lock (Licensed) return Items(libraryId).Contains(licensedItemId);
        }
    }
}
