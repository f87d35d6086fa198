/*
 * OWIN middleware that copies the request's bearer token, which may be null, into the shared user
 * context on each matching request and always lets the pipeline continue.
 */
using DorriNo.Common.Token;

using Microsoft.Owin;
using System.Threading.Tasks;

namespace DorriNo.Common.Web.Owin.Middleware
{
    public class TokenStoreMiddleware : DorriNoOwinMiddleware
    {
        private readonly IUserContext userContext;

        public TokenStoreMiddleware(Microsoft.Owin.OwinMiddleware next, IUserContext userContext)
            : base(next)
        {
            this.userContext = userContext;
        }

        protected override Task<bool> BeforeNext(IOwinContext ctx)
        {
            var token = ctx.Request.GetBearerToken();

            userContext.Token = token;

            return Task.FromResult(true);
        }
    }
}
