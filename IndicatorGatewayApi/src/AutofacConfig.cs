/*
 * Builds the indicator gateway's Autofac container and connects it to OWIN and Web API in the same
 * order as the event service: default registrations, then the optional overrides, then Build, then
 * Use. Besides this assembly's controllers, it registers one module for each called service, seven
 * in all. Every module gets its own URL from the settings and the one shared media type. The
 * timer, token store and token verifier middlewares are limited to paths that start with /api/.
 */
using System;
using System.IO.Abstractions;
using System.Reflection;
using AuditLogService.Client;
using AuthorizationService.Client;
using Autofac;
using Autofac.Integration.Owin;
using Autofac.Integration.WebApi;
using BlobRepositoryService.Client;
using DorriNo.Common.Autofac;
using DorriNo.Common.Client;
using DorriNo.Common.Web.Formatter;
using ConfigurationService.Client;
using EventService.Client;
using MeasurementService.Client;
using Owin;
using RalvoRix.Client;
using IndicatorGatewayApi.Measurement.Services;
using IndicatorGatewayApi.Measurement.Services.Internal;
using TenantService.Client;
using DorriNo.Common.Web.Owin.Middleware;
using DorriNo.Common.Web.Owin.Middleware.Private;
using System.Web.Http;

namespace IndicatorGatewayApi
{
    public class AutofacConfig
    {
        public static void Register(IAppBuilder app, AppPropertiesBase appProperties, HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides = null)
        {
            var builder = new ContainerBuilder();
            Register(builder, appProperties);
            // Overrides run after the defaults, so a host can replace any registration here before
            // the container is built.
            if (overrides != null) overrides(builder);
            var container = builder.Build();
            Use(app, httpConfiguration, container);
        }

        public static void Register(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            // The settings instance is registered under both types, so components can depend on
            // either one.
            builder.RegisterInstance(appProperties).AsSelf().As<AppPropertiesBase>();
            // This scan passes true as its second argument and, unlike the event service, does not
            // include DorriNo.Common.Web.
            builder.RegisterAllAttributedTypes(new[]
                {
                    Assembly.GetExecutingAssembly(),
                    Assembly.Load("DorriNo.Common")
                },
                true
            );
            // FileSystem is exposed through its interfaces, so components that depend on
            // IFileSystem get the real disk.
            builder.RegisterType<FileSystem>().AsImplementedInterfaces();

            RegisterMiddlewares(builder, appProperties);

            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            // Every module below receives this same media type; only the service URL differs
            // between them.
            var mediaType = appProperties.GetProperty(AppPropertiesBase.MediaType).StringValue();

            var tenantServiceUrl = appProperties.GetProperty(AppPropertiesBase.TenantServiceUrl).StringValue();
            builder.RegisterModule(new TenantServiceModule {ServiceUrl = tenantServiceUrl, MediaType = mediaType});

            var ralvoRixUrl =
                appProperties.GetProperty(AppPropertiesBase.RalvoRixUrl).StringValue();
            builder.RegisterModule(new RalvoRixModule
                {ServiceUrl = ralvoRixUrl, MediaType = mediaType});

            var measurementServiceUrl = appProperties.GetProperty(AppPropertiesBase.MeasurementServiceUrl).StringValue();
            builder.RegisterModule(new MeasurementServiceModule
                {ServiceUrl = measurementServiceUrl, MediaType = mediaType});

            var blobRepositoryServiceUrl =
                appProperties.GetProperty(AppPropertiesBase.BlobRepositoryServiceUrl).StringValue();
            builder.RegisterModule(new BlobRepositoryServiceModule
                {ServiceUrl = blobRepositoryServiceUrl, MediaType = mediaType});

            var auditLogServiceUrl = appProperties.GetProperty(AppPropertiesBase.AuditLogServiceUrl).StringValue();
            builder.RegisterModule(new AuditLogServiceModule
                {ServiceUrl = auditLogServiceUrl, MediaType = mediaType});

            // This reads AuthorizationServiceUrl, while the event service reads
            // AuthorizationServiceUrlInternal.
            var authorizationServiceUrl = appProperties.GetProperty(AppPropertiesBase.AuthorizationServiceUrl).StringValue();
            builder.RegisterModule(new AuthorizationServiceModule {ServiceUrl = authorizationServiceUrl, MediaType = mediaType});
            // The verifier is exposed through its interfaces and uses Autofac's default lifetime,
            // so each resolve creates a new instance.
            builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces();

            var eventServiceUrl = appProperties.GetProperty(AppPropertiesBase.EventServiceUrl).StringValue();
            builder.RegisterModule(new EventServiceModule {ServiceUrl = eventServiceUrl, MediaType = mediaType});
            // The serviceName constructor argument is fixed to the text Indicator Gateway for
            // every EventClient resolved from this container.
            builder.RegisterType<EventClient>().AsImplementedInterfaces().WithParameter("serviceName",
                "Indicator Gateway");
        }

        private static void RegisterMiddlewares(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();

            // The timer middleware is registered only when the UseTimer setting is true.
            if (appProperties.GetProperty(AppPropertiesBase.UseTimer).BoolValue())
            {
                // The verbatim pattern ^/api/ matches /api/x but not /api on its own or /swagger.
                builder.RegisterType<TimerMiddleware>().WithProperty("PathMatch", @"^/api/");
            }

            // The token store is registered after the timer and before the verifier.
            builder.RegisterType<TokenStoreMiddleware>().WithProperty("PathMatch", @"^/api/");

            builder.RegisterType<TokenVerifierMiddleware>().WithProperty("PathMatch", @"^/api/").InstancePerRequest();
        }

        public static void Use(IAppBuilder app, HttpConfiguration httpConfiguration, ILifetimeScope container)
        {
            // Web API builds controllers through this resolver, and the Autofac middleware is
            // added before Web API so the registered middlewares handle each request first.
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);
            app.UseAutofacMiddleware(container);
            app.UseAutofacWebApi(httpConfiguration);
            app.UseWebApi(httpConfiguration);
        }
    }
}
