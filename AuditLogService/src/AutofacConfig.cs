/*
 * Builds the Autofac container and attaches it to the OWIN pipeline and Web API. The IAppBuilder
 * overload fills a builder through the ContainerBuilder overload, applies caller overrides, builds
 * the container and then calls Use. Connection strings, URLs and flags are read from the given
 * properties once, while registering, and passed to components as fixed parameters.
 */
using AuditLogService.Db.Data;
using AutoMapper;
using AuthorizationService.Client;
using Autofac;
using Autofac.Core;
using Autofac.Integration.WebApi;
using Owin;
using System.Reflection;
using System.Web.Http;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cache;
using DorriNo.Common.Db;
using DorriNo.Common.Web.Owin.Middleware;
using DorriNo.Common.Web.Owin.Middleware.Private;
using ConfigurationService.Client;
using TenantService.Client;
using System.IO.Abstractions;
using System;
using Autofac.Integration.Owin;

namespace AuditLogService
{
    public class AutofacConfig
    {
        public static void Register(IAppBuilder app, AppPropertiesBase appProperties, HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides = null)
        {
            var builder = new ContainerBuilder();
            Register(builder, appProperties);
            // Overrides run after every default registration, and in Autofac the last registration
            // of a service wins, so a caller can replace any default here.
            if (overrides != null)
                overrides(builder);

            var container = builder.Build();
            Use(app, httpConfiguration, container);
        }

        public static void Register(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            // Assembly.Load throws if any of the named assemblies cannot be found, which stops
            // registration before the container is built.
            builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly(), Assembly.Load("DorriNo.Common"), Assembly.Load("DorriNo.Common.Web"), Assembly.Load("AuditLogService.Db") });
            builder.RegisterType<FileSystem>().AsImplementedInterfaces();

            RegisterMiddlewares(builder, appProperties);

            builder.RegisterType<RedisCache>().WithParameter("connectionString", appProperties.GetProperty(AppPropertiesBase.RedisCacheConnectionString).StringValue()).AsSelf().SingleInstance();
            // The resolved parameter hands CipherTokenVerifier the single RedisCache for its
            // ICache argument, whatever other ICache registration the scanned assemblies may add.
            builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces()
                .WithParameter(new ResolvedParameter((pi, ctx) => pi.ParameterType == typeof(ICache), (pi, ctx) => ctx.Resolve<RedisCache>()));

            builder.RegisterInstance(appProperties).AsSelf().As<AppPropertiesBase>();

            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            // One media type is shared by the authorization and tenant service client modules.
            var mediaType = appProperties.GetProperty(AppPropertiesBase.MediaType).StringValue();
            var authorizationServiceUrl = appProperties.GetProperty(AppPropertiesBase.AuthorizationServiceUrlInternal).StringValue();
            builder.RegisterModule(new AuthorizationServiceModule { ServiceUrl = authorizationServiceUrl, MediaType = mediaType });

            var tenantServiceUrl = appProperties.GetProperty(AppPropertiesBase.TenantServiceUrlInternal).StringValue();
            builder.RegisterModule(new TenantServiceModule { ServiceUrl = tenantServiceUrl, MediaType = mediaType });

            var logDbQueries = appProperties.GetProperty(AppProperties.LogDbQueries).BoolValue();
            // Per-request lifetime gives each request its own factory. This needs the request
            // scope opened by UseAutofacMiddleware. An entry without a tenant (an anonymous audited
            // call) goes to the default connection, DatabaseConnectionString of App.config.
            builder.RegisterType<TenantDatabaseFactory<AuditLogDbContext>>().WithParameter("logDbQueries", logDbQueries).WithParameter("defaultConnection", "DatabaseConnectionString").AsSelf().AsImplementedInterfaces().InstancePerRequest();

            // Being per request like the database factory, each unit of work in a request resolves
            // the same factory instance.
            builder.RegisterGeneric(typeof(UnitOfWork<>)).AsImplementedInterfaces().InstancePerRequest();
            builder.RegisterGeneric(typeof(TenantUnitOfWork<>)).AsSelf().InstancePerRequest();
        }

        private static void RegisterMiddlewares(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            // UseAutofacMiddleware adds container-registered middleware in registration order, so
            // the exception middleware comes first and wraps the timer, token check and tenant
            // selection.
            builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();

            var useTimer = appProperties.GetProperty(AppPropertiesBase.UseTimer).BoolValue();
            if (useTimer)
            {
                builder.RegisterType<TimerMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            }

            builder.RegisterType<TokenVerifierMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            // Registered after the token verifier, so tenant selection runs only once the token
            // check has passed the request on.
            builder.RegisterType<SelectTenantDatabaseMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
        }

        public static void Use(IAppBuilder app, HttpConfiguration httpConfiguration, ILifetimeScope container)
        {
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);

            // This must precede UseAutofacWebApi, which reuses the request lifetime scope this
            // middleware opens instead of creating its own.
            app.UseAutofacMiddleware(container);
            app.UseAutofacWebApi(httpConfiguration);
            app.UseWebApi(httpConfiguration);
        }
    }
}
