/*
 * Web API authorization filter that rejects only requests in which no token was found. Verified
 * bearer tokens and verified cipher tokens both pass, and no user or role is examined.
 */
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

using DorriNo.Common.Web.Extensions;
using DorriNo.Common.Web.Owin;
using DorriNo.Common.Web.Owin.Middleware;

namespace DorriNo.Common.Web.Authorization
{
    public class AuthorizationUserRequiredAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var verification = actionContext
                .Request
                .GetOwinContext()
                .GetTokenVerification();

            // Anonymous requests get this far because TokenVerifierMiddleware grants access with
            // TokenNotFound.
            if (verification.Result == TokenVerifierMiddleware.TokenVerificationResult.TokenNotFound)
            {
                throw actionContext.Request.ForbiddenException("You need to be logged in to perform this operation.");
            }
            
            base.OnAuthorization(actionContext);
        }
    }
}
