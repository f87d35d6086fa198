/*
 * Adds a log4net exception logger and limits Web API to this assembly's controllers and attribute
 * routes.
 */
using DorriNo.Common.Logging;
using DorriNo.Common.Web.Registration;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Web.Http.ExceptionHandling;

namespace ConfigurationService
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.Services.Add(typeof(IExceptionLogger), new Log4NetApiExceptionLogger());

            // The resolver and the route provider both take the same assembly; if only one of them
            // were set, other assemblies' controllers or routes would still register.
            config.Services.Replace(typeof(IHttpControllerTypeResolver), new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));
            config.MapHttpAttributeRoutes(new DirectRouteProvider(Assembly.GetExecutingAssembly()));
        }
    }
}
