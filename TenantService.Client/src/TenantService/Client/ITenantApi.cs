/*
 * Describes the tenant endpoints of a REST service as a RestEase interface, which RestEase
 * implements at runtime; each method maps to one HTTP verb and route.
 */
using RestEase;
using System.Collections.Generic;
using System.Threading.Tasks;
using TenantService.Dto;

namespace TenantService.Client
{
	public interface ITenantApi
	{
		[Get("/api/tenants")]
		Task<IEnumerable<TenantDto>> GetTenants();

		[Get("/api/tenants/ids")]
		Task<IEnumerable<string>> GetTenantIds();

		[Get("/api/tenants/info")]
		Task<IEnumerable<TenantInfoDto>> GetTenantInfos();

		/// <summary>
		/// A [Path] parameter fills the route placeholder with the same name, so renaming either
		/// one without the other breaks the route.
		/// </summary>
		[Get("/api/tenants/{tenant}")]
		Task<TenantDto> GetTenant([Path] string tenant);

		[Get("/api/tenants/{tenant}/info")]
		Task<TenantInfoDto> GetTenantInfo([Path] string tenant);

		[Get("/api/tenants/{tenant}/level")]
		Task<TenantLevel> GetTenantLevel([Path] string tenant);

		[Get("/api/tenants/{tenantId}/balance")]
		Task<BalanceDto> GetTenantBalance([Path] string tenantId);

		[Post("/api/tenants/")]
		Task AddTenant([Body] TenantDto tenant);

		[Put("/api/tenants/{tenant}")]
		Task UpdateTenant([Path] string tenant, [Body] TenantDto tenantData);
	}
}
