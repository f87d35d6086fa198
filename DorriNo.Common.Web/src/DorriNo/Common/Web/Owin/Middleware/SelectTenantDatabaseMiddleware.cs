/*
 * OWIN middleware that loads the current tenant's data into the shared user context before the
 * rest of the pipeline runs. It reads the verification stored by TokenVerifierMiddleware, so it
 * has to sit after that middleware. It calls the tenant service only for a verified bearer token
 * with a non-blank current tenant, and it always lets the pipeline continue.
 */
namespace DorriNo.Common.Web.Owin.Middleware {
    using System.Threading.Tasks;
    using System.Web.Http;

    using DorriNo.Common.Token;
    using DorriNo.Common.Web.Extensions;

    using log4net;

    using Microsoft.Owin;

    using TenantService.Client;
    using TenantService.Dto;

    public class SelectTenantDatabaseMiddleware : DorriNoOwinMiddleware
    {
        private readonly IUserContext userContext;
        private readonly ITenantApi tenantApi;
        private readonly ILog log;

        public SelectTenantDatabaseMiddleware( 
            OwinMiddleware next, 
            IUserContext userContext,
            ITenantApi tenantApi,
            ILog log)
            : base(next)
        {
            this.userContext = userContext;
            this.tenantApi = tenantApi;
            this.log = log;
        }

        protected override async Task<bool> BeforeNext(IOwinContext ctx)
        {
            try
            {
                var verification = ctx.GetTokenVerification();

                if (verification.Result == TokenVerifierMiddleware.TokenVerificationResult.Ok)
                {
                    var currentTenant = verification.User.CurrentTenant;
                    if (!string.IsNullOrWhiteSpace(currentTenant))
                    {
                        var tenant = await this.tenantApi.GetTenant(currentTenant);
                        this.userContext.Tenant = tenant;
                    }
                }
            }
            catch (HttpResponseException e)
            {
                this.log.Error("Could not get tenant data.", e);
                throw;
            }

            return true;
        }
    }
}
