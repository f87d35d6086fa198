using System.Threading.Tasks;

using DorriNo.Common.Audit;

using Microsoft.Owin;

namespace DorriNo.Common.Web.Owin.Middleware
{
    /// <summary>
    /// Carries the audit entry across service calls: the entry a caller sent in the x-AuditLogEntry
    /// header becomes this request's IAuditContext.Entry, and the entry as it stands when the answer
    /// starts goes back in the answer's header, where the caller's REST client reads it.
    /// </summary>
    public class AuditMiddleware : DorriNoOwinMiddleware
    {
        private readonly IAuditContext auditContext;

        public AuditMiddleware(OwinMiddleware next, IAuditContext auditContext)
            : base(next)
        {
            this.auditContext = auditContext;
        }

        protected override Task<bool> BeforeNext(IOwinContext ctx)
        {
            auditContext.Process(ctx.Request.Headers);

            // The headers go out with the first byte of the body, before AfterNext would run.
            ctx.Response.OnSendingHeaders(state => auditContext.Populate(((IOwinResponse)state).Headers), ctx.Response);

            return Task.FromResult(true);
        }
    }
}
