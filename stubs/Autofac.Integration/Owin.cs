// Stand-in for Autofac.Owin and Autofac.WebApi2.Owin: the per-request scope and container middlewares in the OWIN pipeline.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Hosting;
using Autofac;
using Autofac.Core;
using Autofac.Core.Lifetime;
using Autofac.Integration.Owin;
using Autofac.Integration.WebApi;
using Autofac.Integration.WebApi.Owin;
using Microsoft.Owin;

namespace Owin
{
    public static class AutofacAppBuilderExtensions
    {
        /// <summary>Set in the app properties by the first UseAutofacMiddleware of a pipeline; a second one is skipped.</summary>
        internal const string MiddlewareRegisteredKey = "AutofacMiddelwareRegistered";

        public static IAppBuilder UseAutofacMiddleware(this IAppBuilder app, ILifetimeScope container)
        {
            if (app.Properties.ContainsKey(MiddlewareRegisteredKey))
            {
                return app;
            }
            app.Properties[MiddlewareRegisteredKey] = true;
            return app.Use(typeof(AutofacMiddleware), container);
        }

        /// <summary>Lets Web API resolve from the request scope that UseAutofacMiddleware opened.</summary>
        public static IAppBuilder UseAutofacWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            if (!configuration.MessageHandlers.OfType<OwinScopeHandler>().Any())
            {
                configuration.MessageHandlers.Insert(0, new OwinScopeHandler());
            }
            return app;
        }
    }
}

namespace Autofac.Integration.Owin
{
    /// <summary>
    /// Opens a lifetime scope tagged "AutofacWebRequest" for each request, keeps it in the OWIN
    /// environment, and runs every OwinMiddleware the container registers, in registration order,
    /// each resolved from that scope, before the rest of the pipeline.
    /// </summary>
    internal class AutofacMiddleware : OwinMiddleware
    {
        internal const string ScopeKey = "autofac:OwinLifetimeScope";

        private readonly ILifetimeScope container;
        private readonly Type[] middlewareTypes;

        public AutofacMiddleware(OwinMiddleware next, ILifetimeScope container) : base(next)
        {
            this.container = container;
            middlewareTypes = container.ComponentRegistry.Registrations
                .SelectMany(r => r.Services.OfType<TypedService>())
                .Select(s => s.ServiceType)
                .Where(t => typeof(OwinMiddleware).IsAssignableFrom(t))
                .Distinct()
                .ToArray();
        }

        public override async Task Invoke(IOwinContext context)
        {
            using (var scope = container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag))
            {
                context.Set(ScopeKey, scope);
                var next = Next;
                for (var i = middlewareTypes.Length - 1; i >= 0; i--)
                {
                    next = (OwinMiddleware)scope.Resolve(middlewareTypes[i], new TypedParameter(typeof(OwinMiddleware), next));
                }
                await next.Invoke(context);
            }
        }
    }
}

namespace Autofac.Integration.WebApi.Owin
{
    internal class OwinScopeHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var scope = request.GetOwinContext()?.Get<ILifetimeScope>(AutofacMiddleware.ScopeKey);
            if (scope != null)
            {
                request.Properties[HttpPropertyKeys.DependencyScope] = new AutofacWebApiDependencyScope(scope, false);
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
