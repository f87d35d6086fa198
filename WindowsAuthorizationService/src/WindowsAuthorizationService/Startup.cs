/*
 * Configures OWIN: maps Web API routes of the form api/{controller}/{action}, adds Web API to the
 * pipeline, then initializes the AutoMapper maps.
 */
using Owin;
using System.Web.Http;
using WindowsAuthorizationService;

namespace WindowsAuthorizationService
{
    public class Startup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            HttpConfiguration config = new HttpConfiguration();
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}"
                );

            appBuilder.UseWebApi(config);

            MapperConfig.Configure();
        }
    }
}
