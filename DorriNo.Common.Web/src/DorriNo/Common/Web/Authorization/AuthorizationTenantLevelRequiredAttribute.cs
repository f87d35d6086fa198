/*
 * Authorizes a Web API action using the token verification result stored in the OWIN context, and
 * throws a forbidden exception to stop the request. A verified user who is not a system admin is
 * checked by comparing the current tenant's level with the level given to the constructor.
 * GetTenantLevel supplies that level from IUserContext, or from the tenant service if no tenant is
 * loaded there. Verification results that the switch does not handle leave access denied.
 */
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

using AuthorizationService.Dto;

using DorriNo.Common.Token;
using DorriNo.Common.Web.Extensions;
using DorriNo.Common.Web.Owin;
using DorriNo.Common.Web.Owin.Middleware;

using TenantService.Client;
using TenantService.Dto;

namespace DorriNo.Common.Web.Authorization
{
    /// <summary>
    /// Requires the current tenant's level to be at least minLevel. Cipher-token callers and system
    /// admins always pass. A user without a current tenant gets 403.
    /// </summary>
    public class AuthorizationTenantLevelRequiredAttribute : AuthorizationFilterAttribute
    {
        private readonly TenantLevel minLevel;

        public AuthorizationTenantLevelRequiredAttribute(TenantLevel minLevel)
        {
            this.minLevel = minLevel;
        }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            // Starts out denied, so any verification result not matched by the switch ends in the
            // final forbidden exception.
            var accessGranted = false;
            
            var verification = actionContext
                .Request
                .GetOwinContext()
                .GetTokenVerification();

            switch (verification.Result)
            {
                case TokenVerifierMiddleware.TokenVerificationResult.TokenNotFound:
                    // A request with no token is rejected here, before any admin or tenant check.
                    throw actionContext.Request.ForbiddenException("You need to be logged in to perform this operation.");
                case TokenVerifierMiddleware.TokenVerificationResult.CipherToken:
                    accessGranted = true;
                    break;
                case TokenVerifierMiddleware.TokenVerificationResult.Ok:
                    var user = verification.User;

                    if (user.IsSystemAdmin())
                    {
                        accessGranted = true;
                    }
                    else
                    {
                        // Runs before GetTenantLevel, so a blank tenant id is never looked up in
                        // the user context or sent to the tenant service.
                        if (string.IsNullOrWhiteSpace(verification.User.CurrentTenant))
                        {
                            throw actionContext.Request.ForbiddenException("You need to be logged in to a tenant to perform this operation.");
                        }
        
                        var tenantLevel = GetTenantLevel(user, actionContext);

                        // Compares the enum's underlying values, so a higher TenantLevel value
                        // means a higher level.
                        accessGranted = tenantLevel >= minLevel;
                    }

                    break;
            }

            // If the tenant's level is below minLevel, accessGranted is still false here and the
            // request is refused with the generic message.
            if (!accessGranted)
            {
                throw actionContext.Request.ForbiddenException("You are not allowed to perform this operation.");
            }
        }

        /// <summary>
        /// Uses the tenant already loaded by SelectTenantDatabaseMiddleware when present. Otherwise
        /// it asks the tenant service.
        /// </summary>
        private static TenantLevel GetTenantLevel(UserDto user, HttpActionContext actionContext)
        {
            var level = TenantLevel.Unknown;
            var userContext = actionContext.Resolve<IUserContext>();

            if (userContext.Tenant != null)
            {
                level = userContext.Tenant.Level;
            }
            else
            {
                // The lookup uses user.CurrentTenant, which OnAuthorization has already checked is
                // not blank.
                var tenantApi = actionContext.Resolve<ITenantApi>();
                // Blocks until the tenant service answers.
                level = tenantApi.GetTenantLevel(user.CurrentTenant).Result;
            }

            return level;
        }
    }
}
