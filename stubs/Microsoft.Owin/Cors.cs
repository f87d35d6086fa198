// Stand-in for Microsoft.Owin.Cors: UseCors with the allow-all policy.
using System;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Cors;

namespace Microsoft.Owin.Cors
{
    /// <summary>The only policy the project uses: any origin, method and header, with credentials.</summary>
    public class CorsOptions
    {
        public static CorsOptions AllowAll => new CorsOptions();
    }
}

namespace Owin
{
    public static class CorsExtensions
    {
        public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
        {
            return app.Use(new Func<OwinMiddleware, OwinMiddleware>(next => new CorsMiddleware(next)));
        }
    }

    /// <summary>
    /// A request with an Origin header gets the allow headers; a pre-flight (OPTIONS with
    /// Access-Control-Request-Method) is answered here and goes no further.
    /// </summary>
    internal class CorsMiddleware : OwinMiddleware
    {
        public CorsMiddleware(OwinMiddleware next) : base(next) { }

        public override Task Invoke(IOwinContext context)
        {
            var request = context.Request;
            var headers = context.Response.Headers;
            var origin = request.Headers["Origin"];
            if (origin == null)
            {
                return Next.Invoke(context);
            }

            headers["Access-Control-Allow-Origin"] = origin;
            headers["Access-Control-Allow-Credentials"] = "true";
            var method = request.Headers["Access-Control-Request-Method"];
            if (request.Method != "OPTIONS" || method == null)
            {
                return Next.Invoke(context);
            }

            headers["Access-Control-Allow-Methods"] = method;
            var requestedHeaders = request.Headers["Access-Control-Request-Headers"];
            if (requestedHeaders != null)
            {
                headers["Access-Control-Allow-Headers"] = requestedHeaders;
            }
            context.Response.StatusCode = 200;
            return Task.CompletedTask;
        }
    }
}
