/*
 * Sets up a Web API configuration: indented camel-case JSON, an exception logger, and controller
 * discovery and attribute routing limited to this assembly.
 */
using DorriNo.Common.Logging;
using DorriNo.Common.Web.Registration;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.ExceptionHandling;

namespace DorriNo.StandaloneApp.Backend.Initialisation
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            JsonSerializerSettings settings = config.Formatters.JsonFormatter.SerializerSettings;
            settings.Formatting = Formatting.Indented;
            // A property named CaseId, for example, is written as "caseId".
            settings.ContractResolver = new CamelCasePropertyNamesContractResolver();

            // Add keeps any exception loggers already registered alongside this one.
            config.Services.Add(typeof(IExceptionLogger), new Log4NetApiExceptionLogger());
            // Controller types and attribute routes are both resolved from the executing assembly,
            // so controllers in other assemblies are not exposed through this configuration.
            config.Services.Replace(typeof(System.Web.Http.Dispatcher.IHttpControllerTypeResolver), new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));
            config.MapHttpAttributeRoutes(new DirectRouteProvider(Assembly.GetExecutingAssembly()));
        }
    }
}
