using DorriNo.Common.Logging;
using DorriNo.Common.Web.Formatter;
using DorriNo.Common.Web.Registration;
using DorriNo.Common.Web.Validation;
using log4net;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Web.Http.ExceptionHandling;
using System.Xml.Serialization;
using ThreatSpectGateway.Dto;

namespace ThreatSpectGateway
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
           {
   
            // Modify json formatter settings
            var json = config.Formatters.JsonFormatter.SerializerSettings;
            json.Formatting = Newtonsoft.Json.Formatting.Indented;
            // Property names go out in camel case, e.g. Token becomes "token".
            json.ContractResolver = new CamelCasePropertyNamesContractResolver();

            // Add custom formatters
            config.Formatters.Insert(0, new StreamMediaTypeFormatter(true));

            // Custom JSON parsing error handling
            json.Error += Error;

            config.Filters.Add(new CatchAutoMapperException());

            // Added rather than replaced, so this logger runs alongside any loggers already
            // registered.
            config.Services.Add(typeof(IExceptionLogger), new Log4NetApiExceptionLogger());

            // Change controller type selector
            config.Services.Replace(typeof(IHttpControllerTypeResolver), new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));

            // Change route provider
            config.MapHttpAttributeRoutes(new DirectRouteProvider(Assembly.GetExecutingAssembly()));

            // Setup XML serialization
            // Override XmlFormatter to use the XML Serializer instead of the DataContractSerializer
            config.Formatters.XmlFormatter.UseXmlSerializer = true;
            // Explicit XmlSerializer instances make the Xml attributes apply, e.g.
            // ImageCaptureV1Dto must arrive under a DorriNoExportData root.
            config.Formatters.XmlFormatter.SetSerializer<CredentialsDto>(new XmlSerializer(typeof(CredentialsDto)));
            config.Formatters.XmlFormatter.SetSerializer<ImageCaptureV1Dto>(new XmlSerializer(typeof(ImageCaptureV1Dto)));
        }

        private static void Error(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorEventArgs)
        {
            var error = errorEventArgs.ErrorContext.Error.ToString();
            LogManager.GetLogger(typeof(WebApiConfig)).Warn("Parsing error: " + error);
            // Throwing stops deserialization; the new exception carries the original error text
            // and its stack trace.
            throw new Exception(error);
        }
    }
}
