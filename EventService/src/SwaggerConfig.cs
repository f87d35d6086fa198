/*
 * Turns on Swagger documentation for the event service's Web API, with its title and description.
 */
using DorriNo.Common.Web.Swagger;
using System.Web.Http;

namespace EventService
{
    public class SwaggerConfig
    {
        public static void Register(HttpConfiguration config)
        {
            SwaggerUtil.EnableSwagger(config, "EventService API", "Internal DorriNo micro-service.");
        }
    }
}
