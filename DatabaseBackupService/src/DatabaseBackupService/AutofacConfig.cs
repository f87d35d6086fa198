using Autofac;
using DorriNo.Common;
using DorriNo.Common.Autofac;
using DorriNo.Common.Web.Owin.Middleware;
using ConfigurationService.Client;
using DatabaseBackupService.Services;
using DatabaseBackupService.Services.ServiceInterfaces;
using DatabaseBackupRestoreService.Setup;
using Owin;
using System;
using System.IO.Abstractions;
using System.Reflection;
using System.Web.Http;
using Autofac.Integration.WebApi;
using ConfigurationService.Repository.Setup;

namespace DatabaseBackupService
{
    /// <summary>
    /// Builds the Autofac container for this service and plugs it into the OWIN pipeline and Web
    /// API. Register(builder, ...) can also be called on its own to add these types to another
    /// builder.
    /// </summary>
    public class AutofacConfig
    {
        #region Public Methods and Operators

        /// <summary>
        ///     Configures DI container, sets up the DI resolver and middlewares and registers all DI types.
        /// </summary>
        /// <param name="app">Current OWIN application builder</param>
        /// <param name="appProperties">Initialized AppProperty object</param>
        /// <param name="httpConfiguration">HTTP configuraiton for assigning the resolver</param>
        /// <param name="overrides">
        ///     Optional parameter that overrides already registered DI types. This can be used for overwriting
        ///     existing registration or registering new types.
        /// </param>
        public static void Register(IAppBuilder app, AppPropertiesBase appProperties, HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides = null)
        {
            var builder = new ContainerBuilder();

            // Local registrations go first, then the database and restore-service modules. When a
            // service is registered more than once, Autofac resolves the last registration, so
            // this order decides which one wins.
            Register(builder, appProperties);

            ConfigurationService.Repository.Setup.AutofacConfig.RegisterDb(builder);

            DatabaseBackupRestoreService.Setup.AutofacConfig.Register(builder);

            // Overrides run after all other registrations so they replace them. Nothing can be
            // registered once Build has run.
            overrides?.Invoke(builder);
            var container = builder.Build();

            Use(app, httpConfiguration, container);
        }

        public static void Register(ContainerBuilder builder, AppPropertiesBase appProperties)
        {

            // Assembly.Load throws if either common assembly cannot be found. That stops startup
            // before any route is served.
            builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly(), Assembly.Load("DorriNo.Common"), Assembly.Load("DorriNo.Common.Web") }, true);
            builder.RegisterType<FileSystem>().AsImplementedInterfaces();

            RegisterMiddlewares(builder, appProperties);

            RegisterServices(builder);

            // One shared instance is exposed under both types, so AppPropertiesBase and the
            // concrete type resolve to the same object.
            builder.RegisterInstance(appProperties)
                .AsSelf()
                .As<AppPropertiesBase>();

            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());
        }

        private static void RegisterMiddlewares(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            // Each middleware is created per request from the request lifetime scope that the
            // Autofac OWIN middleware opens.
            builder.RegisterType<GlobalExceptionMiddleware>()
              .InstancePerRequest();

            // TimerMiddleware is registered only when the UseTimer property is true, so
            // appProperties must already be loaded here.
            if (appProperties.GetProperty(AppPropertiesBase.UseTimer).BoolValue())
            {
                builder.RegisterType<TimerMiddleware>()
                    .WithProperty("PathMatch", "^/api/")
                    .InstancePerRequest();
            }

            builder.RegisterType<TokenVerifierMiddleware>()
                .WithProperty("PathMatch", "^/api/")
                .InstancePerRequest();

            builder.RegisterType<SelectTenantDatabaseMiddleware>()
                .WithProperty("PathMatch", "^/api/")
                .InstancePerRequest();
        }

        /// <summary>
        ///     Use the autofac middleware and web api.
        ///     See more https://autofac.readthedocs.io/en/latest/integration/webapi.html
        /// </summary>
        /// <param name="app">Current OWIN application builder</param>
        /// <param name="httpConfiguration">HTTP configuraiton for assigning the resolver</param>
        /// <param name="container">Autofac container</param>
        public static void Use(IAppBuilder app, HttpConfiguration httpConfiguration, ILifetimeScope container)
        {
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);

            //Autofac middleware must be first
            app.UseAutofacMiddleware(container);


            // This must follow UseAutofacMiddleware so Web API reuses the request lifetime scope
            // opened there instead of creating its own.
            app.UseAutofacWebApi(httpConfiguration);
            app.UseWebApi(httpConfiguration);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Each service is created once per lifetime scope, which under Web API means once per
        /// request.
        /// </summary>
        private static void RegisterServices(ContainerBuilder builder)
        {
            builder.RegisterType<ScheduledTaskService>()
                .As<IScheduledTaskService>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DorriNoLocalBackupService>()
                .As<IDatabaseBackupService>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DorriNoLocalRestoreService>()
                .As<IDatabaseRestoreService>()
                .InstancePerLifetimeScope();
        }

        #endregion
    }
}
