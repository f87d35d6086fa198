using Autofac;
using Autofac.Integration.Owin;
using Autofac.Integration.WebApi;
using DorriNo.Common.Web.Owin.Middleware;
using ConfigurationService.Client;
using DatabaseBackupService.Services;
using DatabaseBackupService.Services.ServiceInterfaces;
using DatabaseBackupRestoreService.Interfaces;
using DatabaseBackupRestoreService.Setup;
using Owin;
using System.IO.Abstractions;
using System.Web.Http;
using ConfigurationService.Repository.Setup;

namespace DatabaseBackupService
{
    /// <summary>
    /// Extends OWIN application builder
    /// </summary>
    public class Startup
    {
        #region Public Methods and Operators

        /// <summary>
        /// Configure OWIN
        /// </summary>
        /// <param name="appBuilder">Current <see cref="IAppBuilder"/></param>
        public void Configuration(IAppBuilder appBuilder)
        {
            var httpConfiguration = new HttpConfiguration();
            // The controller's actions carry attribute routes only (the standalone registers them the same way).
            WebApiConfig.Register(httpConfiguration);

            // This is the convention route, for controllers without attribute routes.
            httpConfiguration.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
                );

            // We need to have HTTP routes above - will keep here as this is WebAPI specific.
            appBuilder.UseWebApi(httpConfiguration);

            // The properties must be set and preloaded before AutofacConfig.Register, because that
            // reads the UseTimer property while registering middlewares.
            AppProperties.Instance = new AppProperties();
            AppProperties.Instance.Preload();

            AutofacConfig.Register(appBuilder, AppProperties.Instance, httpConfiguration);
        }

        #endregion
    }

    /// <summary>
    /// Lists the application properties, creates the instance for the shared functions. To ensure the application runs properly
    /// this class must inherit <see cref="AppPropertiesBase"/>
    /// </summary>
    public class AppProperties : AppPropertiesBase
    {
        #region Public Methods and Operators

        /// <summary>
        ///     Shared instance of all properties
        /// </summary>
        public static AppPropertiesBase Instance { get; set; }

        /// <summary>
        /// This only forwards to the base class. invalidateCache is passed through unchanged.
        /// </summary>
        public override void Preload(bool invalidateCache = false)
        {
            base.Preload(invalidateCache);
        }
        #endregion
    }
}
