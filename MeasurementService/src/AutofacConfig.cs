/*
 * Builds the Autofac container and connects it to the OWIN pipeline and Web API. The container
 * holds attributed types from several assemblies, the request middleware, a Redis cache, token
 * verification, client modules for the other services and per-request database factories and units
 * of work. The top-level Register runs the default registrations first, then the optional
 * overrides, then builds the container and calls Use. Most settings come from AppPropertiesBase,
 * and each is read once while registering. Because the values are captured as constant parameters,
 * a changed property takes effect only when the container is rebuilt.
 */
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Autofac.Integration.WebApi;
using Autofac.Integration.Owin;
using AutoMapper;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cache;
using DorriNo.Common.Db;
using DorriNo.Common.Web.Owin.Middleware;
using DorriNo.Common.Web.Owin.Middleware.Private;
using ConfigurationService.Client;
using log4net.Config;
using Newtonsoft.Json;
using Owin;
using System;
using System.Net.Http.Formatting;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dependencies;

namespace MeasurementService
{
    public class AutofacConfig
    {
        public static void Register(IAppBuilder app, AppPropertiesBase appProperties, HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides = null)
        {
            var builder = new ContainerBuilder();

            Register(builder, appProperties);


            // Overrides run after the defaults. In Autofac the last registration of a service
            // wins, so a caller can replace default components without editing this method.
            if (overrides != null)
                overrides(builder); //this can also used for fake.


            var container = builder.Build();
            Use(app, httpConfiguration, container);
        }

        public static void Register(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            #region Register services and modules
            builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly(),
                                                        Assembly.Load("DorriNo.Common"),
                                                        Assembly.Load("DorriNo.Common.Web"),
                                                        Assembly.Load("MeasurementService.Db"),
                                                        Assembly.Load("AuditLogService"),
                                                        Assembly.Load("AuditLogService.Db")}, true);

            builder.RegisterType<System.IO.Abstractions.FileSystem>().AsImplementedInterfaces();

            RegisterMiddlewares(builder, appProperties);
            builder.RegisterType<DorriNo.Common.Cache.RedisCache>().AsSelf().WithParameter("connectionString", appProperties.GetProperty(AppProperties.RedisCacheConnectionString).StringValue()).SingleInstance();
            // Any ICache constructor parameter of CipherTokenVerifier gets the single RedisCache
            // instance, whatever else is registered as ICache. Its other parameters resolve in the
            // usual way.
            builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces().WithParameter(new ResolvedParameter((pi, ctx) => pi.ParameterType == typeof(ICache), (pi, ctx) => ctx.Resolve<RedisCache>()));
            // Registering the instance as both its own type and AppPropertiesBase means either
            // request returns the same object that was passed in.
            builder.RegisterInstance(appProperties).AsSelf().As<AppPropertiesBase>();

            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            // One media type is read here and shared by all five client modules below.
            var mediaType = appProperties.GetProperty(AppProperties.MediaType).StringValue();
            var authServiceUrl = appProperties.GetProperty(AppProperties.AuthorizationServiceUrlInternal).StringValue();
            builder.RegisterModule(new AuthorizationService.Client.AuthorizationServiceModule { ServiceUrl = authServiceUrl, MediaType = mediaType });

            var tenandServiceUrl = appProperties.GetProperty(AppProperties.TenantServiceUrlInternal).StringValue();
            builder.RegisterModule(new TenantService.Client.TenantServiceModule { ServiceUrl = tenandServiceUrl, MediaType = mediaType });

            var ralvoRixUrl = appProperties.GetProperty(AppProperties.RalvoRixUrlInternal).StringValue();
            builder.RegisterModule(new RalvoRix.Client.RalvoRixModule { ServiceUrl = ralvoRixUrl, MediaType = mediaType });

            var blobRepositoryServiceUrl = appProperties.GetProperty(AppProperties.BlobRepositoryServiceUrlInternal).StringValue();
            builder.RegisterModule(new BlobRepositoryService.Client.BlobRepositoryServiceModule { ServiceUrl = blobRepositoryServiceUrl, MediaType = mediaType });

            var eventServiceUrl = appProperties.GetProperty(AppProperties.EventServiceUrl).StringValue();
            builder.RegisterModule(new EventService.Client.EventServiceModule { ServiceUrl = eventServiceUrl, MediaType = mediaType });

            var serviceName = appProperties.GetProperty(AppProperties.ServiceName).Value;
            builder.RegisterType<EventService.Client.EventClient>().AsImplementedInterfaces().WithParameter("serviceName", serviceName);
            #endregion

            #region Register repositories
            // This flag is read once and passed as a fixed constructor argument to both tenant
            // database factories.
            var logDbQueries = appProperties.GetProperty(AppProperties.LogDbQueries).BoolValue();

            // Per-request factories resolve only inside a request lifetime scope. That scope is
            // created by the Autofac OWIN middleware set up in Use.
            builder.RegisterType<TenantDatabaseFactory<MeasurementService.Db.Data.MeasurementDbContext>>()
                .AsImplementedInterfaces().AsSelf().WithParameter("logDbQueries", logDbQueries).InstancePerRequest();

            builder.RegisterType<TenantDatabaseFactory<AuditLogService.Db.Data.AuditLogDbContext>>()
                .AsImplementedInterfaces().AsSelf().WithParameter("logDbQueries", logDbQueries).InstancePerRequest();

            builder.RegisterType<Db.SpecStoreDatabaseFactory<MeasurementService.Db.Data.MeasurementDbContext>>()
               .AsImplementedInterfaces().AsSelf().InstancePerRequest();

            // Open generic registrations let each closed type, such as a unit of work for a given
            // DbContext, resolve to its own per-request instance.
            builder.RegisterGeneric(typeof(UnitOfWork<>)).AsImplementedInterfaces().InstancePerRequest();
            builder.RegisterGeneric(typeof(TenantUnitOfWork<>)).AsSelf().InstancePerRequest();
            #endregion
        }

        /// <summary>
        /// Autofac's OWIN integration runs registered middleware in registration order. So the
        /// exception middleware wraps everything after it, and token verification comes before
        /// tenant database selection, which comes before auditing. The timer is added only when
        /// UseTimer is true.
        /// </summary>
        static void RegisterMiddlewares(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();

            if (appProperties.GetProperty(AppProperties.UseTimer).BoolValue())
            {
                builder.RegisterType<TimerMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            }

            // Each of these middlewares gets the pattern ^/api/ set on its PathMatch property.
            builder.RegisterType<TokenVerifierMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            builder.RegisterType<SelectTenantDatabaseMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            builder.RegisterType<AuditMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
        }

        public static void Use(IAppBuilder app, HttpConfiguration httpConfiguration, ILifetimeScope container)
        {
            // Order matters: UseAutofacMiddleware must precede UseAutofacWebApi and UseWebApi.
            // That way each request's lifetime scope exists before the middleware runs and is then
            // shared with the Web API controllers.
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);

            app.UseAutofacMiddleware(container);
            app.UseAutofacWebApi(httpConfiguration);
            app.UseWebApi(httpConfiguration);
        }
    }
}
