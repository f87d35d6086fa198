/*
 * HttpApplication whose start handler is empty, leaving all setup to the OWIN Startup class.
 */
using System.Web;
using System.Web.Http;
using System.Web.Routing;
using System.Web.SessionState;

namespace WebAppGatewayApi
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
        }
    }
}
