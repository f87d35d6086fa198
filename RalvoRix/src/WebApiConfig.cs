/*
 * Sets up Web API formatters, logging of unhandled exceptions, controller discovery and attribute
 * routes on the configuration it is given. Both the Global.asax start hook and the OWIN Startup
 * call Register.
 */
using DorriNo.Common.Logging;
using DorriNo.Common.MediaTypes;
using DorriNo.Common.Web.Formatter;
using DorriNo.Common.Web.Registration;
using System.Net.Http.Formatting;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Web.Http.ExceptionHandling;

namespace RalvoRix
{
	public static class WebApiConfig
	{
		public static void Register(HttpConfiguration config)
		{
			// Inserted at index 0, so this stream formatter is tried ahead of the default
			// formatters.
			config.Formatters.Insert(0, new StreamMediaTypeFormatter(true));

			// Capture unhandled exceptions
			config.Services.Add(typeof(IExceptionLogger), new Log4NetApiExceptionLogger());

			// Replace this services with custom registration
			config.Services.Replace(typeof(IHttpControllerTypeResolver), new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));
			// The controller type resolver and the route provider are both given this assembly.
			config.MapHttpAttributeRoutes(new DirectRouteProvider(Assembly.GetExecutingAssembly()));

			// BSON and MessagePack are added last, so formatters earlier in the list come first
			// when more than one can handle a type.
			config.Formatters.Add(new BsonMediaTypeFormatter());
			config.Formatters.Add(new MessagePackMediaTypeFormatter());
		}
	}
}
