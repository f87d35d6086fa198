/*
 * Limits Web API controller discovery and attribute routing to the executing assembly by replacing
 * the controller type resolver and passing a route provider built for that assembly.
 */
using DorriNo.Common.Web.Registration;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dispatcher;

namespace WindowsAuthorizationService
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Allow attribute routing in assembly of this project
            // see https://docs.microsoft.com/en-us/aspnet/web-api/overview/web-api-routing-and-actions/attribute-routing-in-web-api-2 for details
            config.Services.Replace(typeof(IHttpControllerTypeResolver), 
                new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));
            config.MapHttpAttributeRoutes(new DirectRouteProvider(Assembly.GetExecutingAssembly()));
        }
    }
}
