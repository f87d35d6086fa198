using TenantService.Dto;

namespace DorriNo.Common.Token
{
    /// <summary>
    /// Per-request user information context. Stores the user token.
    /// </summary>
    public interface IUserContext
    {
        string Token { get; set; }

        TenantDto Tenant { get; set; }

        /// <summary>
        /// CurrentTenant is set separately from Tenant; nothing here keeps them in step.
        /// </summary>
        string CurrentTenant { get; set; }
    }
}
