using log4net;
using log4net.Config;
using Owin;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;

namespace ThreatSpectGateway
{
    public class Startup
    {
        // This code configures Web API using the Owin pipeline. The Configuration method is required by Microsoft.Owin.Hosting.

        public void Configuration(IAppBuilder app)
        {

            // Instance must exist before Preload and before AutofacConfig receives it.
            AppProperties.Instance = new AppProperties();

            // Logging Config.   
            DorriNo.Common.Logging.LogConfig.Configure();


            // Must run before AutofacConfig.Register, which reads the media type, service URLs and
            // UseTimer from these properties.
            AppProperties.Instance.Preload();

            // Self-hosted: its own configuration, as WebHost's GlobalConfiguration needs IIS.
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);

            AutofacConfig.Register(app, AppProperties.Instance, config);

            SwaggerConfig.Register(config);
    
            // Configured last; request handling relies on the static Mapper being initialized.
            MapperConfig.Configure();
        }
    }
}
