/*
 * Sets up the gateway in a fixed order: properties instance, logging, preload, Web API config,
 * container, Swagger, AutoMapper, then SignalR and event subscription. The preload must precede
 * container registration, which reads service URLs from the properties, and the event client comes
 * from the built container.
 */
using Autofac;
using DorriNo.Common.Logging;
using DorriNo.Common.Web.Filters;
using Microsoft.Owin.Cors;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Owin;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using ConfigurationService.Client;
using EventService.Client;

namespace WebAppGatewayApi
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            AppProperties.Instance = new AppProperties();

            LogConfig.Configure();
            AppProperties.Instance.Preload();
            System.Web.Http.GlobalConfiguration.Configure(WebApiConfig.Register);
            var container = AutofacConfig.Register(app, AppProperties.Instance, System.Web.Http.GlobalConfiguration.Configuration);
            System.Web.Http.GlobalConfiguration.Configure(SwaggerConfig.Register);
            MapperConfig.Configure();
            EventConfig.Configure(app, AppProperties.Instance, container.Resolve<IEventClient>());
        }
    }
}
