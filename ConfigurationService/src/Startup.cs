/*
 * Sets up logging first, then the routes, then Autofac, which also adds the middleware and Web API
 * to the pipeline.
 */
using DorriNo.Common.Logging;
using Owin;
using System.Web.Http;

namespace ConfigurationService
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            var config = new HttpConfiguration();

            LogConfig.Configure();

            WebApiConfig.Register(config);
            AutofacConfig.Register(app, config);
        }
    }
}
