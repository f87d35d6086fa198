/*
 * Web API setup of the blob repository service, in the same steps as the audit log service: stream
 * formatter first, exception logging, routes from this assembly only, and BSON and MessagePack
 * last.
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

namespace BlobRepositoryService {
  public static class WebApiConfig {
    public static void Register(HttpConfiguration config) {
      // Index 0 makes the stream formatter the first one that Web API tries.
      config.Formatters.Insert(0, new StreamMediaTypeFormatter(true));

      config.Services.Add(typeof(IExceptionLogger), new Log4NetApiExceptionLogger());

      // Only this assembly's controllers and routes, also where it is mounted beside others.
      config.Services.Replace(typeof(IHttpControllerTypeResolver), new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));
      config.MapHttpAttributeRoutes(new DirectRouteProvider(Assembly.GetExecutingAssembly()));

      config.Formatters.Add(new BsonMediaTypeFormatter());
      config.Formatters.Add(new MessagePackMediaTypeFormatter());
    }
  }
}
