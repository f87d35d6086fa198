/*
 * Builds the Autofac container for an OWIN-hosted Web API service and attaches it to the pipeline.
 * The full path creates a builder, adds the default registrations, lets the caller's overrides
 * replace them, builds the container, then calls Use. With isStandalone set, Register leaves out
 * the middleware, Redis cache, token verifier and settings instance, so the caller must supply
 * those. Most settings are read once while registering; the database factory lambdas read them
 * again at each resolve.
 */
using System;
using System.IO.Abstractions;
using System.Reflection;
using System.Web.Http;
using Autofac;
using Autofac.Core;
using Autofac.Integration.WebApi;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cache;
using DorriNo.Common.Client;
using DorriNo.Common.Db;
using DorriNo.Common.Web.Owin.Middleware;
using DorriNo.Common.Web.Owin.Middleware.Private;
using ConfigurationService.Client;
using EventService.Client;
using log4net;
using Owin;
using RalvoRix.Db;

namespace RalvoRix
{
    /// <summary>
    /// The entry points are the two Register overloads; Use is public so an already-built scope can
    /// be attached on its own.
    /// </summary>
    public class AutofacConfig
    {
        public static void Register(IAppBuilder app, AppPropertiesBase appProperties, HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides = null)
        {
            ContainerBuilder builder = new ContainerBuilder();

            Register(builder, appProperties);
            // Overrides run after the defaults, and Autofac uses the last registration of a
            // service as its default, so overrides can replace any registration above.
            overrides?.Invoke(builder);

            var container = builder.Build();
            Use(app, httpConfiguration, container);
        }

        public static void Register(ContainerBuilder builder, AppPropertiesBase appProperties, bool isStandalone = false)
        {
            // Assembly.Load throws if any of these assemblies cannot be found, so startup fails
            // before the container is built.
            builder.RegisterAllAttributedTypes(new[]
            {
                Assembly.GetExecutingAssembly(),
                Assembly.Load("DorriNo.Common"),
                Assembly.Load("DorriNo.Common.Web"),
                Assembly.Load("RalvoRix.Db"),
                Assembly.Load("AuditLogService"),
                Assembly.Load("AuditLogService.Db"),
            }, true);

            // Exposes the real disk through the System.IO.Abstractions interfaces, so other code
            // can swap in a fake file system.
            builder.RegisterType<FileSystem>().AsImplementedInterfaces();

            if (!isStandalone)
            {
                RegisterMiddlewares(builder, appProperties);

                // There is one cache per container, and its connection string is fixed at
                // registration; a later config change needs a rebuild.
                builder.RegisterType<RedisCache>().AsSelf()
                    .WithParameter("connectionString", appProperties.GetProperty(AppPropertiesBase.RedisCacheConnectionString).StringValue()).SingleInstance();

                // The ResolvedParameter fills only constructor parameters of type ICache, giving
                // them the Redis singleton; other parameters resolve normally.
                builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces()
                    .WithParameter(new ResolvedParameter((pi, ctx) => pi.ParameterType == typeof(ICache), (pi, ctx) => ctx.Resolve<RedisCache>()));

                // The instance is registered under both its own runtime type and the base type, so
                // components can ask for either.
                builder.RegisterInstance(appProperties).AsSelf().As<AppPropertiesBase>();
            }

            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            // Register the client modules
            var mediaType = appProperties.GetProperty(AppPropertiesBase.MediaType).StringValue();
            // These URLs are read now and copied into the client modules, so they do not follow
            // later config changes.
            var authUrl = appProperties.GetProperty(AppPropertiesBase.AuthorizationServiceUrlInternal).StringValue();
            builder.RegisterModule(new AuthorizationService.Client.AuthorizationServiceModule()
            {
                ServiceUrl = authUrl,
                MediaType = mediaType
            });

            var tenantUrl = appProperties.GetProperty(AppPropertiesBase.TenantServiceUrlInternal).StringValue();
            builder.RegisterModule(new TenantService.Client.TenantServiceModule()
            {
                ServiceUrl = tenantUrl,
                MediaType = mediaType
            });

            // Register & configure the blob repository client
            var blobRepoUrl = appProperties.GetProperty(AppPropertiesBase.BlobRepositoryServiceUrl).StringValue();
            builder.RegisterModule(new BlobRepositoryService.Client.BlobRepositoryServiceModule()
            {
                ServiceUrl = blobRepoUrl,
                MediaType = mediaType
            });

            var eventUrl = appProperties.GetProperty(AppPropertiesBase.EventServiceUrl).StringValue();
            builder.RegisterModule(new EventService.Client.EventServiceModule()
            {
                ServiceUrl = eventUrl,
                MediaType = mediaType
            });
            // This uses Value, not StringValue.
            var serviceName = appProperties.GetProperty(AppProperties.ServiceName).Value;
            builder.RegisterType<EventClient>().AsImplementedInterfaces().WithParameter("serviceName", serviceName);

            // InstancePerRequest ties each factory to the HTTP request scope, so resolving it from
            // the root container fails. The lambda re-reads LogDbQueries on every resolve.
            builder.RegisterType<TenantDatabaseFactory<NorviViaDbContext>>().AsImplementedInterfaces().InstancePerRequest()
                .WithParameter(new ResolvedParameter((pi, c) => pi.Name == "logDbQueries", (pi, c) => appProperties.GetProperty(AppProperties.LogDbQueries).BoolValue()));

            // Regular DbContext for system non tenant specific operations
            builder.RegisterType<DatabaseFactory<NorviViaMasterDbContext>>().AsImplementedInterfaces().InstancePerRequest()
                .WithParameter(new ResolvedParameter((pi, c) => pi.Name == "readOnlyConnectionString", (pi, c) => appProperties.GetProperty(AppProperties.ReadMasterConnectionString).StringValue()))
                .WithParameter(new ResolvedParameter((pi, c) => pi.Name == "readWriteConnectionString", (pi, c) => appProperties.GetProperty(AppProperties.WriteMasterConnectionString).StringValue()))
                .WithParameter(new ResolvedParameter((pi, c) => pi.Name == "logDbQueries", (pi, c) => appProperties.GetProperty(AppProperties.LogDbQueries).BoolValue()))
                .WithParameter(new ResolvedParameter((pi, c) => pi.Name == "type", (pi, c) => DatabaseType.ReadWrite));

            // Audit logging
            builder.RegisterType<TenantDatabaseFactory<AuditLogService.Db.Data.AuditLogDbContext>>().AsImplementedInterfaces().AsSelf().InstancePerRequest()
                .WithParameter(new ResolvedParameter((pi, c) => pi.Name == "logDbQueries", (pi, c) => appProperties.GetProperty(AppProperties.LogDbQueries).BoolValue()));

            // Register entity framework unit of work.
            builder.RegisterGeneric(typeof(UnitOfWork<>)).AsImplementedInterfaces().InstancePerRequest();
            // This is registered only AsSelf, so consumers must ask for the closed
            // TenantUnitOfWork type, not an interface.
            builder.RegisterGeneric(typeof(TenantUnitOfWork<>)).AsSelf().InstancePerRequest();
        }

        /// <summary>
        /// The three middlewares given PathMatch "^/api/" get only that pattern; exception handling
        /// and auditing are registered without one.
        /// </summary>
        private static void RegisterMiddlewares(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();
            // UseTimer is checked once here, so the timer is either in every request pipeline or
            // in none until the container is rebuilt.
            if (appProperties.GetProperty(AppPropertiesBase.UseTimer).BoolValue())
            {
                builder.RegisterType<TimerMiddleware>().InstancePerRequest().WithProperty("PathMatch", "^/api/");
            }

            builder.RegisterType<TokenVerifierMiddleware>().InstancePerRequest().WithProperty("PathMatch", "^/api/");
            builder.RegisterType<SelectTenantDatabaseMiddleware>().InstancePerRequest().WithProperty("PathMatch", "^/api/");
            builder.RegisterType<AuditMiddleware>().InstancePerRequest();
        }

        /// <summary>
        /// Order matters here: the resolver must be set before Web API starts handling requests.
        /// </summary>
        public static void Use(IAppBuilder app, HttpConfiguration httpConfiguration, ILifetimeScope container)
        {
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);

            // Middleware
            app.UseAutofacMiddleware(container);

            // UseAutofacMiddleware, called just before this, must come first: it opens the request
            // lifetime scope and runs the registered middlewares. This call then carries that
            // scope into Web API so controllers share it, and UseWebApi ends the pipeline.
            app.UseAutofacWebApi(httpConfiguration);
            app.UseWebApi(httpConfiguration);
        }
    }
}
