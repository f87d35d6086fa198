// Stand-in for Microsoft.AspNet.WebApi.Owin: runs Web API's HttpServer inside the OWIN pipeline.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Hosting;
using System.Web.Http.Routing;
using Microsoft.Owin;

namespace Owin
{
    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            var server = new HttpServer(configuration);
            return app.Use(new Func<OwinMiddleware, OwinMiddleware>(next => new WebApiMiddleware(next, server, configuration)));
        }
    }

    /// <summary>
    /// Turns the OWIN request into an HttpRequestMessage (with the OWIN context in its properties
    /// and PathBase as the virtual path root) and writes Web API's answer back. A request no route
    /// matched goes on to the next middleware.
    /// </summary>
    internal class WebApiMiddleware : OwinMiddleware
    {
        private readonly HttpMessageInvoker invoker;
        private readonly HttpConfiguration configuration;

        public WebApiMiddleware(OwinMiddleware next, HttpServer server, HttpConfiguration configuration) : base(next)
        {
            invoker = new HttpMessageInvoker(server, false);
            this.configuration = configuration;
        }

        public override async Task Invoke(IOwinContext context)
        {
            var owinRequest = context.Request;
            var request = new HttpRequestMessage(new HttpMethod(owinRequest.Method), owinRequest.Uri) { Content = new StreamContent(owinRequest.Body) };
            foreach (var header in owinRequest.Headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            request.Properties[OwinHttpRequestMessageExtensions.OwinContextKey] = context;
            var isLocal = owinRequest.RemoteIpAddress != null && IPAddress.IsLoopback(IPAddress.Parse(owinRequest.RemoteIpAddress));
            var policy = configuration.IncludeErrorDetailPolicy;
            request.SetRequestContext(new HttpRequestContext
            {
                Configuration = configuration,
                VirtualPathRoot = owinRequest.PathBase.Value == "" ? "/" : owinRequest.PathBase.Value,
                IsLocal = isLocal,
                IncludeErrorDetail = policy == IncludeErrorDetailPolicy.Always || (policy != IncludeErrorDetailPolicy.Never && isLocal),
                Url = new UrlHelper(request)
            });

            HttpResponseMessage response = null;
            try
            {
                // An exception from Web API, or from copying the body below, leaves this
                // middleware unhandled. Web API's OWIN adapter instead hands exceptions to its
                // IExceptionLogger and IExceptionHandler services.
                response = await invoker.SendAsync(request, owinRequest.CallCancelled);
                object noRoute;
                if (response.StatusCode == HttpStatusCode.NotFound && request.Properties.TryGetValue(HttpPropertyKeys.NoRouteMatched, out noRoute) && (bool)noRoute)
                {
                    await Next.Invoke(context);
                    return;
                }

                var owinResponse = context.Response;
                owinResponse.StatusCode = (int)response.StatusCode;
                // Reading ContentLength computes it where the content can, so such answers are not chunked.
                var length = response.Content?.Headers.ContentLength;
                var headers = response.Content == null ? response.Headers : response.Headers.Concat(response.Content.Headers);
                foreach (var header in headers)
                {
                    foreach (var value in header.Value)
                    {
                        owinResponse.Headers.Append(header.Key, value);
                    }
                }
                if (response.Content != null)
                {
                    await response.Content.CopyToAsync(owinResponse.Body);
                }
            }
            finally
            {
                request.DisposeRequestResources();
                request.Dispose();
                response?.Dispose();
            }
        }
    }
}

namespace System.Net.Http
{
    public static class OwinHttpRequestMessageExtensions
    {
        internal const string OwinContextKey = "MS_OwinContext";

        public static IOwinContext GetOwinContext(this HttpRequestMessage request)
        {
            object context;
            return request.Properties.TryGetValue(OwinContextKey, out context) ? (IOwinContext)context : null;
        }
    }
}
