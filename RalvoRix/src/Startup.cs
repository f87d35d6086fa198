/*
 * OWIN entry point that builds one HttpConfiguration and sets it up in order: logging, preloaded
 * properties, Web API, Autofac, Swagger, then mappings.
 */
using DorriNo.Common.Logging;
using Owin;
using System.Web.Http;

namespace RalvoRix
{
	public class Startup
	{
		public void Configuration(IAppBuilder app)
		{
			var config = new HttpConfiguration();

			// Configure logger
			LogConfig.Configure();

			// Preload property values
			AppProperties.Instance.Preload(false);

			WebApiConfig.Register(config);
			// Autofac is handed the properties that Preload has just filled, so the preload must
			// come first.
			AutofacConfig.Register(app, AppProperties.Instance, config);
			SwaggerConfig.Register(config);
			MapperConfig.Configure();
		}
	}
}
