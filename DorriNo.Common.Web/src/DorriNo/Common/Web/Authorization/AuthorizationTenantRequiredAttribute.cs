/*
 * Web API authorization filter that requires a verified bearer token whose user has a current
 * tenant selected. Unlike the role filter, it rejects a cipher-token request, because only the Ok
 * result passes the first check.
 */
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

using DorriNo.Common.Web.Extensions;
using DorriNo.Common.Web.Owin;
using DorriNo.Common.Web.Owin.Middleware;

namespace DorriNo.Common.Web.Authorization
{
    public class AuthorizationTenantRequiredAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var verification = actionContext
                .Request
                .GetOwinContext()
                .GetTokenVerification();

            if (verification.Result != TokenVerifierMiddleware.TokenVerificationResult.Ok)
            {
                throw actionContext.Request.ForbiddenException("You need to be logged in to perform this operation.");
            }

            // A null, empty or whitespace-only tenant name all count as no tenant.
            if (string.IsNullOrWhiteSpace(verification.User.CurrentTenant))
            {
                throw actionContext.Request.ForbiddenException("You need to be logged in to a tenant to perform this operation.");
            }
            
            base.OnAuthorization(actionContext);
        }
    }
}
