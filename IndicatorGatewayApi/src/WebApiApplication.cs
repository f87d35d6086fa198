/*
 * Empty ASP.NET application class; startup work happens in the OWIN Startup class.
 */
using System.Web;

namespace IndicatorGatewayApi
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
        }
    }
}
