using System;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

using DorriNo.Common.Web.Extensions;

using log4net;

using Microsoft.Owin;

namespace DorriNo.Common.Web.Owin.Middleware
{
    /// <summary>
    /// Registered first, so it wraps every later middleware and Web API. An HttpResponseException
    /// (e.g. a failed call to another service) is answered with its own status and body; any other
    /// exception is logged and answered 500 with the {"Message": ...} body Web API gives for its own
    /// unhandled exceptions.
    /// </summary>
    public class GlobalExceptionMiddleware : DorriNoOwinMiddleware
    {
        private readonly ILog log;

        public GlobalExceptionMiddleware(OwinMiddleware next, ILog log)
            : base(next)
        {
            this.log = log;
        }

        public override async Task Invoke(IOwinContext context)
        {
            try
            {
                await Next.Invoke(context);
            }
            catch (HttpResponseException e)
            {
                log.Error("Request failed.", e);
                context.Response.StatusCode = (int)e.Response.StatusCode;

                if (e.Response.Content != null)
                {
                    context.Response.Headers["Content-Type"] = e.Response.Content.Headers.ContentType?.ToString();
                    await e.Response.Content.CopyToAsync(context.Response.Body);
                }
            }
            catch (Exception e)
            {
                log.Error("Unhandled exception.", e);
                context.SetError(HttpStatusCode.InternalServerError, "An error has occurred.");
            }
        }
    }
}
