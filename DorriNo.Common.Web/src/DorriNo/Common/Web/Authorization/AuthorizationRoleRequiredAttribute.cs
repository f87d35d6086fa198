/*
 * Web API authorization filter that admits a request only if the caller holds one of the
 * attribute's roles in their current tenant, or is a system admin. Requests with a verified cipher
 * token skip the role check entirely. Requests without a verified bearer token are rejected as
 * forbidden.
 */
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

using AuthorizationService.Dto;

using DorriNo.Common.Web.Owin;
using DorriNo.Common.Web.Owin.Middleware;

using Microsoft.Owin;

namespace DorriNo.Common.Web.Authorization
{
    public class AuthorizationRoleRequiredAttribute : AuthorizationFilterAttribute
    {
        private readonly string[] roles;

        public AuthorizationRoleRequiredAttribute(params string[] roles)
        {
            this.roles = roles;
        }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var context = actionContext.Request.GetOwinContext();

            var verification = context.GetTokenVerification();

            if (verification.Result != TokenVerifierMiddleware.TokenVerificationResult.CipherToken)
            {
                if (verification.Result != TokenVerifierMiddleware.TokenVerificationResult.Ok)
                {
                    throw actionContext.Request.ForbiddenException("You need to be logged in to perform this operation.");
                }

                var user = verification.User;

                // With roles ("Admin"), a user holding Admin in context "t1" passes while their
                // CurrentTenant is "t1" but fails under "t2". With no roles given, only system
                // admins pass.
                if (user == null || !user.IsAny(user.CurrentTenant, roles) && !user.IsSystemAdmin())
                {
                    throw actionContext.Request.UnauthorizedException("You don't have access to this resource.");
                }
            }

            base.OnAuthorization(actionContext);
        }
    }
}
