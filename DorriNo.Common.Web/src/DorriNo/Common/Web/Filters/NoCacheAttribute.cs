using System.Net.Http.Headers;
using System.Web.Http.Filters;

namespace DorriNo.Common.Web.Filters
{
    /// <summary>
    /// Marks answers as not to be cached by browsers or proxies.
    /// </summary>
    public class NoCacheAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Response != null)
            {
                actionExecutedContext.Response.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };
            }
        }
    }
}
