using DorriNo.Common.Logging;
using Owin;
using System.Web.Http;

namespace EventService
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            var config = new HttpConfiguration();

            LogConfig.Configure();

            // AutofacConfig reads its settings from AppProperties.Instance, so they are loaded first.
            AppProperties.Instance.Preload(false);

            WebApiConfig.Register(config);
            AutofacConfig.Register(app, AppProperties.Instance, config);
            SwaggerConfig.Register(config);
        }
    }
}
