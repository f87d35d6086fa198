/*
 * Configures Web API: indented camel-case JSON with enums written as strings, a stream formatter
 * placed first, an AutoMapper exception filter and log4net exception logging. Attribute routes and
 * controller discovery are both restricted to this assembly.
 */
using DorriNo.Common.Web.Formatter;
using DorriNo.Common.Web.Registration;
using DorriNo.Common.Web.Validation;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Web.Http.ExceptionHandling;
using DorriNo.Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using log4net;

namespace IndicatorGatewayApi
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            var setting = config.Formatters.JsonFormatter.SerializerSettings;
            setting.Formatting = Formatting.Indented;
            setting.ContractResolver = new CamelCasePropertyNamesContractResolver();
            config.Formatters.JsonFormatter.SerializerSettings.Converters.Add(new StringEnumConverter());
            // Add text/plain formatter to support file download from web api in swagger
            config.Formatters.Insert(0, new StreamMediaTypeFormatter(true));
            config.Formatters.JsonFormatter.SerializerSettings.Error += Error;

            config.Filters.Add(new CatchAutoMapperException());

            config.Services.Add(typeof(IExceptionLogger), new Log4NetApiExceptionLogger());
            // Limits controller discovery to this assembly, matching the route provider registered
            // below.
            config.Services.Replace(typeof(IHttpControllerTypeResolver),
                new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));

            // Attribute routing
            config.MapHttpAttributeRoutes(
                new DirectRouteProvider(Assembly.GetExecutingAssembly()));
        }

        private static void Error(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorEventArgs)
        {
            var message = errorEventArgs.ErrorContext.Error.ToString();

            LogManager.GetLogger(typeof(WebApiConfig)).Warn($"Parsing error: {message}");

            // Marking the error handled lets Json.NET skip the faulty value and carry on, so a
            // bound model may keep default values instead of the request failing.
            errorEventArgs.ErrorContext.Handled = true;
        }
    }
}
