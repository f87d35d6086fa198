/*
 * Builds the configuration service's Autofac container and plugs it into both the OWIN pipeline
 * and Web API, so the controllers and middleware get their dependencies from it.
 */
using Autofac;
using Autofac.Integration.Owin;
using Autofac.Integration.WebApi;
using DorriNo.Common.Autofac;
using DorriNo.Common.Web.Owin.Middleware;
using Owin;
using System.Reflection;
using System.Web.Http;

namespace ConfigurationService
{
    public class AutofacConfig
    {
        /// <summary>
        /// The property routes are read by ConfigurationServiceClient without any token, so no token
        /// verification runs here.
        /// </summary>
        public static void Register(IAppBuilder app, HttpConfiguration httpConfiguration)
        {
            var builder = new ContainerBuilder();
            // Assembly.Load throws at startup if either shared library cannot be loaded.
            builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly(), Assembly.Load("DorriNo.Common"), Assembly.Load("DorriNo.Common.Web") });
            // Each request's lifetime scope gets its own instance.
            builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();

            // IConfigurationRepository and ConfigurationDbContext (named connection DatabaseConnectionString).
            Repository.Setup.AutofacConfig.RegisterDb(builder);

            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            var container = builder.Build();
            // Web API builds controllers through the container, so PropertiesController's
            // repository and context come from it.
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);
            // This must run before the Web API calls, so the request scope and the registered
            // middleware come ahead of Web API.
            app.UseAutofacMiddleware(container);
            app.UseAutofacWebApi(httpConfiguration);
            app.UseWebApi(httpConfiguration);
        }
    }
}
