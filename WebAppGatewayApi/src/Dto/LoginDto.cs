/*
 * Groups authentication info, the available tenants, the current tenant and the web tenant data,
 * meaning balance and logo path, in one object.
 */
using System.Collections.Generic;
using AuthorizationService.Dto;
using TenantService.Dto;

namespace WebAppGatewayApi.Dto
{
    public class LoginDto
    {
        public AuthenticationDto AuthenticationInfo { get; set; }

        public IEnumerable<TenantInfoDto> AvailableTenants { get; set; }

        public TenantInfoDto CurrentTenant { get; set; }

        public WebTenantDto Tenant { get; set; }
    }
}
