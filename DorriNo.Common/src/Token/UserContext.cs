using DorriNo.Common.Autofac;
using TenantService.Dto;

namespace DorriNo.Common.Token
{
    /// <summary>
    /// One instance per request, so a token or tenant set in one request is not seen by another.
    /// </summary>
    [InstancePerRequest]
    public class UserContext : IUserContext
    {
        public string Token { get; set; }

        public TenantDto Tenant { get; set; }

        public string CurrentTenant { get; set; }
    }
}
