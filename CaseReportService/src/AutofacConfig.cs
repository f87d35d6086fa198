/*
 * Builds the Autofac container for the Web API service and attaches it to the OWIN pipeline. The
 * IAppBuilder overload of Register creates a builder and fills it through the ContainerBuilder
 * overload. It then lets the optional overrides callback adjust registrations before Build, and
 * hands the finished container to Use. The ContainerBuilder overload scans attributed types in
 * several assemblies and reads client URLs, the media type and query logging from the supplied
 * properties. It also registers per-request database factories and units of work, and which
 * middlewares are registered depends on the UseTimer property.
 */
using System;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Autofac.Integration.Owin;
using Autofac.Integration.WebApi;
using AuditLogService.Db.Data;
using DorriNo.Common;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cache;
using DorriNo.Common.Db;
using DorriNo.Common.Web.Owin.Middleware;
using DorriNo.Common.Web.Owin.Middleware.Private;
using ConfigurationService.Client;
using AuthorizationService.Client;
using System.IO.Abstractions;
using TenantService.Client;
using RalvoRix.Client;
using Owin;

namespace CaseReportService
{
    public class AutofacConfig
    {
        /// <summary>
        /// Main entry to configure the application and start it
        /// </summary>
        /// <param name="app"></param>
        /// <param name="appProperties"></param>
        /// <param name="httpConfiguration">The http configuration.</param>
        public static void Register(IAppBuilder app, AppPropertiesBase appProperties, System.Web.Http.HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides = null)
        {            
            var builder = new ContainerBuilder();            
            Register(builder, appProperties);
            // Runs after all default registrations, so a service registered again in the callback
            // replaces the earlier default; when overrides is null this step is skipped.
            overrides?.Invoke(builder);
            var container = builder.Build();
            Use(app, httpConfiguration, container);
        }

        public static void Register(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
          
            // Assembly.Load throws if any named assembly cannot be found, which stops registration
            // and therefore startup.
            builder.RegisterAllAttributedTypes(new[]
            {
              Assembly.GetExecutingAssembly(),
              Assembly.Load("DorriNo.Common"),              
              Assembly.Load("DorriNo.Common.Web"), 
              Assembly.Load("CaseReportService.Db"),
              Assembly.Load("AuditLogService"),
              Assembly.Load("AuditLogService.Db"),
              Assembly.Load("MeasurementService"),
              Assembly.Load("MeasurementService.Db")
            }, true);

            builder.RegisterType<FileSystem>().AsImplementedInterfaces();

            //MiddleWares - need to be registered as self as they are not assigned by the Autofac
            RegisterMiddlewares(builder, appProperties);

            // One RedisCache for the whole container, built from the RedisCacheConnectionString
            // property; CipherTokenVerifier below receives this same instance.
            builder.RegisterType<RedisCache>()
                .AsSelf()
                .WithParameter("connectionString", appProperties.GetProperty(AppPropertiesBase.RedisCacheConnectionString).StringValue())
                .SingleInstance();

            // Any constructor parameter typed ICache is filled with the singleton RedisCache
            // instead of another ICache registration.
            builder.RegisterType<CipherTokenVerifier>()                
                .AsImplementedInterfaces()
                .WithParameter(new ResolvedParameter((pi, ctx) => pi.ParameterType == typeof(ICache), (pi, ctx) => ctx.Resolve<RedisCache>()));
                      
            // Consumers asking for AppPropertiesBase receive this same object rather than a new
            // one.
            builder.RegisterInstance(appProperties).AsSelf().As<AppPropertiesBase>();

            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            // client setup
            var mediaType = appProperties.GetProperty(AppPropertiesBase.MediaType).StringValue();
            // All three client modules share one media type and take their internal service URLs
            // from the properties.
            var authorizationServiceUrl = appProperties.GetProperty(AppPropertiesBase.AuthorizationServiceUrlInternal).StringValue();
            builder.RegisterModule(new AuthorizationServiceModule { ServiceUrl = authorizationServiceUrl, MediaType = mediaType });

            var tenantServiceUrl = appProperties.GetProperty(AppPropertiesBase.TenantServiceUrlInternal).StringValue();
            builder.RegisterModule(new TenantServiceModule { ServiceUrl = tenantServiceUrl, MediaType = mediaType });

            var ralvoRixUrl = appProperties.GetProperty(AppPropertiesBase.RalvoRixUrlInternal).StringValue();
            builder.RegisterModule(new RalvoRixModule { ServiceUrl = ralvoRixUrl, MediaType = mediaType });
            
            // Parsed once here; a later change to LogDbQueries has no effect until the container
            // is built again.
            var logDbQueries = appProperties.GetProperty(AppProperties.LogDbQueries).BoolValue();
            
                        
            // Each request scope gets its own factory for each context type; InstancePerRequest
            // needs the Web API request scope that Use sets up.
            builder.RegisterType<TenantDatabaseFactory<Db.Data.CaseReportDbContext>>()                
                .AsImplementedInterfaces()
                .AsSelf()
                .WithParameter("logDbQueries", logDbQueries)
                .InstancePerRequest();

            builder.RegisterType<TenantDatabaseFactory<AuditLogDbContext>>()                
                .AsImplementedInterfaces()
                .AsSelf()
                .WithParameter("logDbQueries", logDbQueries)
                .InstancePerRequest();

            builder.RegisterType<TenantDatabaseFactory<MeasurementService.Db.Data.MeasurementDbContext>>()
              .AsImplementedInterfaces()
              .AsSelf()
              .WithParameter("logDbQueries", logDbQueries)
              .InstancePerRequest();

            // UnitOfWork is resolved through its interfaces, while TenantUnitOfWork is resolved
            // only as its concrete closed generic type; both live for one request.
            builder.RegisterGeneric(typeof(UnitOfWork<>)).AsImplementedInterfaces().InstancePerRequest();
            builder.RegisterGeneric(typeof(TenantUnitOfWork<>)).AsSelf().InstancePerRequest();
        }

        private static void RegisterMiddlewares(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            // The exception middleware is always registered, and the timer is registered only when
            // UseTimer is true.
            builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();
            if (appProperties.GetProperty(AppPropertiesBase.UseTimer).BoolValue())
            {
                builder.RegisterType<TimerMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            }

            // The token, tenant database and audit middlewares each get a PathMatch of ^/api/
            // through property injection.
            builder.RegisterType<TokenVerifierMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            builder.RegisterType<SelectTenantDatabaseMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            builder.RegisterType<AuditMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();            
        }

        /// <summary>
        /// The DI is hooked to the application and middlewares. 
        /// </summary>
        /// <param name="app"></param>
        /// <param name="httpConfiguration">Http configuration</param>
        public static void Use(IAppBuilder app, System.Web.Http.HttpConfiguration httpConfiguration, ILifetimeScope container)
        {
            // Controllers are resolved from the container through this resolver; the Autofac
            // middleware is added before UseAutofacWebApi and UseWebApi so that the request scope
            // exists before Web API runs.
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);

            app.UseAutofacMiddleware(container);
            app.UseAutofacWebApi(httpConfiguration);
            app.UseWebApi(httpConfiguration);            
        }
    }
}
