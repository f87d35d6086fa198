/*
 * Runs Web API setup once at application start by passing WebApiConfig.Register to
 * GlobalConfiguration.
 */
using System.Web.Http;

namespace RalvoRix
{
	public class WebApiApplication : System.Web.HttpApplication
	{
		protected void Application_Start()
		{
			GlobalConfiguration.Configure(WebApiConfig.Register);
		}
	}
}
