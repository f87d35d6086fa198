using System.Net;
using DorriNo.Common.Logging;
using log4net;
using log4net.Config;
using Microsoft.Owin;
using Owin;
using System.Web.Http;

namespace IndicatorGatewayApi
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            // Initalize component's AppProperties.
            AppProperties.Instance = new AppProperties();

            // Because this solution is meant to be used internally we allow self signed certificates
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => true;

            LogConfig.Configure();
            // Properties are loaded before Autofac registration, which receives this instance.
            AppProperties.Instance.Preload();
            // Note: Replace shall be executed before register.
            GlobalConfiguration.Configure(WebApiConfig.Register);
            AutofacConfig.Register(app, AppProperties.Instance, GlobalConfiguration.Configuration);
            GlobalConfiguration.Configure(SwaggerConfig.Register);
            // Mapping is configured last, after the container, and before any request can map
            // objects.
            MapperConfig.Configure();
        }
    }
}
