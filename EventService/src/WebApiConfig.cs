/*
 * Sets up the Web API pipeline. Unhandled exceptions are logged through log4net, controller lookup
 * and attribute routes are built from this assembly, and BSON and MessagePack formatters are added
 * beside the built-in ones.
 */
using DorriNo.Common.Logging;
using DorriNo.Common.MediaTypes;
using DorriNo.Common.Web.Registration;
using System.Net.Http.Formatting;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Web.Http.ExceptionHandling;

namespace EventService
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.Services.Add(typeof(IExceptionLogger), new Log4NetApiExceptionLogger());

            // Both the controller type resolver and the route provider are given the executing
            // assembly to find controllers and route attributes in.
            config.Services.Replace(typeof(IHttpControllerTypeResolver), new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));
            config.MapHttpAttributeRoutes(new DirectRouteProvider(Assembly.GetExecutingAssembly()));

            // Senders post in the media type of Services/DefaultMediaType: JSON by default, BSON or MessagePack when configured.
            config.Formatters.Add(new BsonMediaTypeFormatter());
            config.Formatters.Add(new MessagePackMediaTypeFormatter());
        }
    }
}
