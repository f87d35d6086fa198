using Autofac;
using Autofac.Integration.WebApi;
using DorriNo.Common.Autofac;
using DorriNo.Common.Web.Owin.Middleware;
using ConfigurationService.Client;
using Owin;
using System;
using System.IO.Abstractions;
using System.Reflection;
using System.Web.Http;

namespace WindowsLogService.Configs
{
    public class AutofacConfig
    {
        /// <summary>
        /// The overrides run after the default registrations, so a later registration of the same
        /// service replaces the default.
        /// </summary>
        public static void Register(IAppBuilder app, AppPropertiesBase appProperties, HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides = null)
        {
            var builder = new ContainerBuilder();

            Register(builder, appProperties);

            if (overrides != null)
            {
                overrides(builder);
            }

            var container = builder.Build();

            Use(app, httpConfiguration, container);
        }

        public static void Register(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            // Scans three assemblies for attributed types. Assembly.Load throws if either named
            // assembly cannot be found.
            builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly(), Assembly.Load("DorriNo.Common"), Assembly.Load("DorriNo.Common.Web") }, true);

            builder.RegisterType<FileSystem>().AsImplementedInterfaces();

            RegisterMiddlewares(builder, appProperties);

            // Registered both as itself and as AppPropertiesBase, so either type can be injected.
            builder.RegisterInstance(appProperties).AsSelf().As<AppPropertiesBase>();

            // Register controllers from current assemblers, not from the referenced assemblers
            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            var mediaType = appProperties.GetProperty(AppPropertiesBase.MediaType).StringValue();
        }

        /// <summary>
        /// Order matters here. The Autofac middleware creates the request scope, UseAutofacWebApi
        /// lets Web API share that scope, and UseWebApi runs last.
        /// </summary>
        public static void Use(IAppBuilder app, HttpConfiguration httpConfiguration, ILifetimeScope container)
        {
            // Assign dependency resolver to http configuration
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);

            // Register the Autofac middleware FIRST, then the Autofac Web API middleware,
            // and finally the standard Web API middleware.

            // UseAutofacMiddleware and UseAutofacWebApi extensions are from the Autofac and Autofac.WebApi2 packages.
            app.UseAutofacMiddleware(container);
            app.UseAutofacWebApi(httpConfiguration);

            app.UseWebApi(httpConfiguration);
        }

        /// <summary>
        /// Every middleware is created per request. The PathMatch "^/api/" limits each one to paths
        /// that start with /api/.
        /// </summary>
        private static void RegisterMiddlewares(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            // Global error owin middleware
            builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();

            // Owin middleware that times the requests
            if (appProperties.GetProperty(AppPropertiesBase.UseTimer).BoolValue())
            {
                // Only registered when the UseTimer property is true.
                builder.RegisterType<TimerMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            }

            // Owin middleware that verifies the request token
            builder.RegisterType<TokenVerifierMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();

            // Owin middleware that selects the requested tenant database
            builder.RegisterType<SelectTenantDatabaseMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
        }
    }
}
