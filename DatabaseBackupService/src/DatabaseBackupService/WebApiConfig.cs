using Autofac.Integration.WebApi;
using DorriNo.Common.Web.Registration;
using System.Reflection;
using System.Web.Http;

namespace DatabaseBackupService
{
    /// <summary>
    /// Controller discovery and attribute routing both use this assembly only.
    /// </summary>
    public static class WebApiConfig
    {
        /// <summary>
        /// Registers the IoC container for Web API, Swagger and do some other related configurations.
        /// They should be in the same list, otherwise the are not going to be available.
        /// </summary>
        /// <param name="config">HttpConfiguration for the registration</param>
        public static void Register(HttpConfiguration config)
        {

            // Controller type resolution is limited to the executing assembly, so controllers in
            // referenced assemblies are not picked up.
            config.Services.Replace(typeof(System.Web.Http.Dispatcher.IHttpControllerTypeResolver), new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));

            config.MapHttpAttributeRoutes(new DirectRouteProvider(Assembly.GetExecutingAssembly()));
        }
    }
}
