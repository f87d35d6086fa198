/*
 * Applies Web API settings: indented camelCase JSON, two global filters, a log4net exception
 * logger, and controller lookup and attribute routing tied to this assembly. Startup passes
 * Register to GlobalConfiguration.Configure before the container is built.
 */
using System.Net.Http.Headers;
using DorriNo.Common.Logging;
using DorriNo.Common.Web.Filters;
using DorriNo.Common.Web.Registration;
using DorriNo.Common.Web.Validation;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Web.Http.ExceptionHandling;
using WebAppGatewayApi.Filters;

namespace WebAppGatewayApi
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API configuration and services
            config.EnableCors();
            var settings = config.Formatters.JsonFormatter.SerializerSettings;
            settings.Formatting = Formatting.Indented;
            // Names that already start lowercase, such as protocol_version, pass through
            // unchanged; this applies to Web API responses only, because SignalR has its own
            // serializer.
            settings.ContractResolver = new CamelCasePropertyNamesContractResolver();

            config.Filters.Add(new CatchAutoMapperException());
            config.Filters.Add(new WebAppGatewayApi.Filters.NoCacheAttribute());
           
            // Added rather than replaced, so this logger runs alongside any exception loggers
            // already registered.
            config.Services.Add(typeof(IExceptionLogger), new Log4NetApiExceptionLogger());

            config.Services.Replace(typeof(IHttpControllerTypeResolver), new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));
            config.MapHttpAttributeRoutes(new DirectRouteProvider(Assembly.GetExecutingAssembly()));
            
        }
    }
}
