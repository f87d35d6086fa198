/*
 * Describes the license endpoints of a REST service as a RestEase interface, which RestEase
 * implements at runtime; each method maps to one HTTP verb and path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RestEase;
using TenantService.Dto;

namespace TenantService.Client
{
	public interface ILicenseApi
	{
		[Post("/api/license/")]
		Task AddLicensedItems([Body]LicensedItemsDto dto);

		[Put("/api/license/buy")]
		Task BuyLicensedItems([Body]LicensedItemsDto dto);

		[Post("/api/license/cost")]
		Task<CostDto> GetCost([Body]LicensedItemsDto dto);

		/// <summary>
		/// Parameters without an attribute are sent as query-string values.
		/// </summary>
		[Get("/api/license/costPerItem")]
		Task<IEnumerable<CostDto>> GetCostPerItem(string libraryId);

		[Get("/api/license/isLicensed")]
		Task<bool> IsLicensed(string libraryId, string licensedItemId);
	}
}
