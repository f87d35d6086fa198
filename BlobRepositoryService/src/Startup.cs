/*
 * Configures the blob repository host: logging, preloaded properties, WebApiConfig, the Autofac
 * container with its middleware and Web API, then Swagger, with no mapper step.
 */
using DorriNo.Common.Logging;
using Owin;
using System.Web.Http;

namespace BlobRepositoryService {
  public class Startup {
    public void Configuration(IAppBuilder app) {
      var config = new HttpConfiguration();

      LogConfig.Configure();

      // Program sets AppProperties.Instance; the registrations read it.
      AppProperties.Instance.Preload(false);

      WebApiConfig.Register(config);
      AutofacConfig.Register(app, AppProperties.Instance, config);
      SwaggerConfig.Register(config);
    }
  }
}
