/*
 * Builds the Autofac container for the gateway and plugs it into the OWIN pipeline and Web API.
 * The outer Register creates a builder, fills it through the inner Register, applies optional
 * overrides, builds it and passes it to Use. The inner Register reads the service URLs and media
 * type from the supplied properties, so they must already be preloaded. It also registers
 * SignalR's JSON serializer on SignalR's global resolver, outside the container.
 */
using System;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Autofac.Integration.Owin;
using Autofac.Integration.WebApi;
using BlobRepositoryService.Client;
using DorriNo.Common;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cache;
using DorriNo.Common.Web.Owin.Middleware;
using DorriNo.Common.Web.Owin.Middleware.Private;
using ConfigurationService.Client;
using EventService.Client;
using log4net;
using Microsoft.Owin.Cors;
using Owin;
using RalvoRix.Client;
using System.IO.Abstractions;
using Autofac.Integration.WebApi.Owin;
using AuditLogService.Client;
using AuthorizationService.Client;
using CaseReportService.Client;
using DatabaseBackupService.Client;
using MeasurementService.Client;
using Newtonsoft.Json;
using TenantService.Client;
using WindowsAuthorizationService.Client;
using WindowsLogService.Modules;

namespace WebAppGatewayApi
{
    public class AutofacConfig
    {
        public static IContainer Register(IAppBuilder app, AppPropertiesBase appProperties, System.Web.Http.HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides = null)
        {
            var builder = new ContainerBuilder();
            Register(builder, appProperties);

            // Overrides run after the standard registrations, and in Autofac the last registration
            // of a service becomes its default, so an override replaces a standard component; null
            // skips this step.
            overrides?.Invoke(builder);

            var container = builder.Build();
            Use(app, httpConfiguration, container);

            return container;
        }

        public static void Register(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            // Scans this assembly and DorriNo.Common; Assembly.Load throws if DorriNo.Common
            // cannot be found.
            builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly(), Assembly.Load("DorriNo.Common") }, true);
            // Registered under every interface FileSystem implements, with a new instance on each
            // resolve.
            builder.RegisterType<FileSystem>().AsImplementedInterfaces();

            RegisterMiddlewares(builder, appProperties);
          
            // Registered only as its own type and as a single instance, so one cache object with
            // one connection string is shared; consumers reach it by resolving RedisCache directly
            // or through bindings like the next one.
            builder.RegisterType<RedisCache>()
                .AsSelf()
                .WithParameter("connectionString", appProperties.GetProperty(AppPropertiesBase.RedisCacheConnectionString).StringValue())
                .SingleInstance();

            // Any constructor parameter of type ICache receives the RedisCache singleton; all
            // other parameters resolve normally.
            builder.RegisterType<CipherTokenVerifier>()
                .AsImplementedInterfaces()
                .WithParameter(new ResolvedParameter(
                    (pi, ctx) => pi.ParameterType == typeof(ICache),
                    (pi, ctx) => ctx.Resolve<RedisCache>())
                );

            // The caller's existing object is registered, resolvable both as its concrete type and
            // as AppPropertiesBase.
            builder.RegisterInstance(appProperties)
                .AsSelf()
                .As<AppPropertiesBase>();

            // Every ApiController type in this assembly is registered, so controllers receive
            // their dependencies from the container.
            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            // One media type is read here and passed to every service client module below.
            var mediaType = appProperties.GetProperty(AppPropertiesBase.MediaType).StringValue();

            var blobRepoServiceUrl = appProperties.GetProperty(AppPropertiesBase.BlobRepositoryServiceUrl).StringValue();
            // Each module gets its URL from its own property plus the shared media type; a new
            // service client follows the same two-line pattern.
            builder.RegisterModule(new BlobRepositoryServiceModule { ServiceUrl = blobRepoServiceUrl,  MediaType = mediaType});
    
            var authorizationServiceUrl = appProperties.GetProperty(AppPropertiesBase.AuthorizationServiceUrl).StringValue();
            builder.RegisterModule(new AuthorizationServiceModule { ServiceUrl = authorizationServiceUrl,  MediaType = mediaType});

            var windowsAuthorizationServiceUrl = appProperties.GetProperty(AppPropertiesBase.WindowsAuthorizationServiceUrl).StringValue();
            builder.RegisterModule(new WindowsUsersAuthorizationServiceModule {ServiceUrl = windowsAuthorizationServiceUrl,  MediaType = mediaType});
    
            var tenantServiceUrl = appProperties.GetProperty(AppPropertiesBase.TenantServiceUrl).StringValue();
            builder.RegisterModule(new TenantServiceModule { ServiceUrl = tenantServiceUrl,  MediaType = mediaType});

            var indicatorServiceUrl = appProperties.GetProperty(AppPropertiesBase.RalvoRixUrl).StringValue();
            builder.RegisterModule(new RalvoRixModule { ServiceUrl = indicatorServiceUrl,  MediaType = mediaType});

            var measurementServiceUrl = appProperties.GetProperty(AppPropertiesBase.MeasurementServiceUrl).StringValue();
            builder.RegisterModule(new MeasurementServiceModule { ServiceUrl = measurementServiceUrl,  MediaType = mediaType});

            var windowsLogServiceUrl = appProperties.GetProperty(AppPropertiesBase.WindowsLogService).StringValue();
            builder.RegisterModule(new WindowsLogServiceModule { ServiceUrl = windowsLogServiceUrl,  MediaType = mediaType});

            var caseReportServiceUrl = appProperties.GetProperty(AppPropertiesBase.CaseReportServiceUrl).StringValue();
            builder.RegisterModule(new CaseReportServiceModule { ServiceUrl = caseReportServiceUrl,  MediaType = mediaType});

            var auditLogServiceUrl = appProperties.GetProperty(AppPropertiesBase.AuditLogServiceUrl).StringValue();
            builder.RegisterModule(new AuditLogServiceModule { ServiceUrl = auditLogServiceUrl,  MediaType = mediaType});

            var eventServiceUrl = appProperties.GetProperty(AppPropertiesBase.EventServiceUrl).StringValue();
            builder.RegisterModule(new EventServiceModule { ServiceUrl = eventServiceUrl,  MediaType = mediaType});

            var databaseBackupServiceUrl = appProperties.GetProperty(AppPropertiesBase.DatabaseBackupServiceUrl).StringValue();
            builder.RegisterModule(new DatabaseBackupServiceModule { ServiceUrl = databaseBackupServiceUrl,  MediaType = mediaType});

            builder.RegisterType<DictionaryCache>().AsSelf().SingleInstance();
            // A CipherTokenVerifier registration already exists above, so PreserveExistingDefaults
            // keeps that one, with its RedisCache binding, as the default for these interfaces.
            builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces().PreserveExistingDefaults();

            // Registered after EventServiceModule, so if that module provides the same interfaces,
            // this registration with the fixed service name becomes the default; Startup resolves
            // IEventClient from the built container.
            builder.RegisterType<EventClient>()
                .AsImplementedInterfaces()
                .WithParameter("serviceName", "WebApp Gateway");

            RegisterSignalrDependencies();
        }

        private static void RegisterMiddlewares(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            // Autofac adds registered OWIN middleware in registration order, so the exception
            // middleware comes first and wraps the timer and token verifier.
            builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();
            if (appProperties.GetProperty(AppPropertiesBase.UseTimer).BoolValue())
            {
                // Registered only when UseTimer is true, and with the default lifetime rather than
                // per request; it gets the same PathMatch value as the token verifier.
                builder.RegisterType<TimerMiddleware>().WithProperty("PathMatch", "^/api/");
            }
            builder.RegisterType<TokenVerifierMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
        }

        private static void RegisterSignalrDependencies()
        {
            // One serializer is built here and the factory returns that same object on every call,
            // so SignalR JSON uses SignalRContractResolver instead of the Web API camelCase
            // settings.
            var setting = new JsonSerializerSettings
            {
                ContractResolver = new SignalRContractResolver()
            };
            var serializer = JsonSerializer.Create(setting);
            Microsoft.AspNet.SignalR.GlobalHost.DependencyResolver.Register(typeof(JsonSerializer), () => serializer);
        }

        

        public static void Use(IAppBuilder app, System.Web.Http.HttpConfiguration httpConfiguration, ILifetimeScope container)
        {
            
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);

            // CORS comes first, so it applies to every origin before Autofac's middleware and Web
            // API run.
            app.UseCors(CorsOptions.AllowAll);
            // Must precede UseAutofacWebApi, which lets Web API reuse the request lifetime scope
            // that this middleware creates.
            app.UseAutofacMiddleware(container);
            app.UseAutofacWebApi(httpConfiguration);
            // Added last, so Web API handles each request after all middleware above.
            app.UseWebApi(httpConfiguration);
        }
    }
}
