/*
 * Base class for the OWIN middleware here: Invoke runs BeforeNext, then the rest of the pipeline,
 * then AfterNext. Both hooks run only when the request path matches PathMatch. If BeforeNext
 * returns false, the rest of the pipeline is skipped, but AfterNext still runs for a matching
 * request.
 */
using System.Threading.Tasks;

using Microsoft.Owin;
using System.Text.RegularExpressions;

namespace DorriNo.Common.Web.Owin.Middleware
{
    public abstract class DorriNoOwinMiddleware : Microsoft.Owin.OwinMiddleware
    {
        private string pathMatch;

        public string PathMatch {
            get { return pathMatch; }
            set {
                pathMatch = value;
                // Setting null clears the pattern, so every path matches. The regex is not
                // anchored, so the pattern "api" matches "/v1/api/items".
                PathMatchRegex = (value == null) ? null : new Regex(value);
            }
        }
        
        protected Regex PathMatchRegex { get; set; }

        protected DorriNoOwinMiddleware(OwinMiddleware next)
            : base(next)
        { }

        public override async Task Invoke(IOwinContext context)
		{
            var isMatch = Match(context.Request);

            var proceed = true;

            if (isMatch)
            {
                proceed = await BeforeNext(context);
            }
            
            if (proceed)
            {
                await Next.Invoke(context);
            }

            if (isMatch)
            {
                await AfterNext(context);
            }
        }

        protected bool Match(IOwinRequest request)
        {
            if (PathMatchRegex != null)
            {
                return PathMatchRegex.Match(request.Path.Value).Success;
            }

            return true;
        }

        protected virtual Task<bool> BeforeNext(IOwinContext ctx)
        {
            return Task.FromResult(true);
        }

        protected virtual Task AfterNext(IOwinContext ctx)
        {
            return Task.CompletedTask;
        }
    }
}
