/*
 * Builds the blob repository service's Autofac container and hooks it into the OWIN pipeline and
 * Web API. The first Register adds the default registrations, then the optional overrides, builds
 * the container and hands it to Use. Every InstancePerRequest registration depends on the request
 * lifetime scope that UseAutofacMiddleware opens in Use.
 */
using System;
using System.Reflection;
using System.Web.Http;
using Autofac;
using Autofac.Core;
using Autofac.Integration.Owin;
using Autofac.Integration.WebApi;
using AuditLogService.Db.Data;
using AuthorizationService.Client;
using ConfigurationService.Client;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cache;
using DorriNo.Common.Db;
using DorriNo.Common.Web.Owin.Middleware;
using DorriNo.Common.Web.Owin.Middleware.Private;
using Owin;
using TenantService.Client;

namespace BlobRepositoryService {
  /// <summary>
  /// The container as AuditLogService and CaseReportService build theirs; the repository resolver and the in-process audit log service are
  /// registered by their attributes.
  /// </summary>
  public class AutofacConfig {
    public static void Register(IAppBuilder app, AppPropertiesBase appProperties, HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides = null) {
      var builder = new ContainerBuilder();
      Register(builder, appProperties);
      // Overrides run after the defaults, so under Autofac's last-registration-wins rule any
      // service they register again replaces the default.
      overrides?.Invoke(builder);
      Use(app, httpConfiguration, builder.Build());
    }

    public static void Register(ContainerBuilder builder, AppPropertiesBase appProperties) {
      // The scan also covers AuditLogService and AuditLogService.Db, so their attributed types,
      // such as the per-request AuditLogEntryService, are registered in this container too.
      builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly(), Assembly.Load("DorriNo.Common"), Assembly.Load("DorriNo.Common.Web"), Assembly.Load("AuditLogService"), Assembly.Load("AuditLogService.Db") }, true);

      // Middleware runs in registration order: exception handler, timer, token check, tenant selection, audit
      // (BlobController reads the audit entry).
      builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();
      // TimerMiddleware is added only when UseTimer is true; every other middleware is always
      // registered.
      if (appProperties.GetProperty(AppPropertiesBase.UseTimer).BoolValue())
        builder.RegisterType<TimerMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
      builder.RegisterType<TokenVerifierMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
      builder.RegisterType<SelectTenantDatabaseMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
      builder.RegisterType<AuditMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();

      // A single RedisCache, built with the configured connection string, lives as long as the
      // container.
      builder.RegisterType<RedisCache>().AsSelf().WithParameter("connectionString", appProperties.GetProperty(AppPropertiesBase.RedisCacheConnectionString).StringValue()).SingleInstance();
      // Any ICache constructor parameter of the verifier is filled with that single RedisCache.
      builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces()
        .WithParameter(new ResolvedParameter((pi, ctx) => pi.ParameterType == typeof(ICache), (pi, ctx) => ctx.Resolve<RedisCache>()));
      // It is registered both as its own type and as AppPropertiesBase, so RepositoryResolver,
      // which asks for AppPropertiesBase, gets this same instance.
      builder.RegisterInstance(appProperties).AsSelf().As<AppPropertiesBase>();
      builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

      // The authorization and tenant clients share this one configured media type.
      var mediaType = appProperties.GetProperty(AppPropertiesBase.MediaType).StringValue();
      builder.RegisterModule(new AuthorizationServiceModule { ServiceUrl = appProperties.GetProperty(AppPropertiesBase.AuthorizationServiceUrlInternal).StringValue(), MediaType = mediaType });
      builder.RegisterModule(new TenantServiceModule { ServiceUrl = appProperties.GetProperty(AppPropertiesBase.TenantServiceUrlInternal).StringValue(), MediaType = mediaType });

      // The audit log's database of the request's tenant (IAuditLogService in process).
      builder.RegisterType<TenantDatabaseFactory<AuditLogDbContext>>().AsImplementedInterfaces().AsSelf().WithParameter("logDbQueries", false).InstancePerRequest();
      // These match the factory's per-request lifetime. Unlike the AuditLogService container, that
      // factory here gets logDbQueries false and no defaultConnection parameter.
      builder.RegisterGeneric(typeof(UnitOfWork<>)).AsImplementedInterfaces().InstancePerRequest();
      builder.RegisterGeneric(typeof(TenantUnitOfWork<>)).AsSelf().InstancePerRequest();
    }

    public static void Use(IAppBuilder app, HttpConfiguration httpConfiguration, ILifetimeScope container) {
      // Web API controllers are resolved through the container.
      httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);
      // This opens the request scope and runs the registered middleware. It must come before
      // UseAutofacWebApi, which shares that scope with Web API, and UseWebApi goes last so
      // controllers run after all middleware.
      app.UseAutofacMiddleware(container);
      app.UseAutofacWebApi(httpConfiguration);
      app.UseWebApi(httpConfiguration);
    }
  }
}
