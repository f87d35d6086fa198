using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using DorriNo.Common.Web.Registration;

namespace WindowsLogService.Configs
{
    public static class WebApiConfig
    {
        /// <summary>
        /// The type resolver and the route provider are both limited to this assembly. Only this
        /// service's controllers and their [Route] attributes are used.
        /// </summary>
        public static void Register(HttpConfiguration config)
        {
            // Only resolve controllers for this service assembly
            config.Services.Replace(typeof(IHttpControllerTypeResolver), new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));

            // Enable attribute mapping to controllers.
            config.MapHttpAttributeRoutes(new DirectRouteProvider(Assembly.GetExecutingAssembly()));
        }
    }
}
