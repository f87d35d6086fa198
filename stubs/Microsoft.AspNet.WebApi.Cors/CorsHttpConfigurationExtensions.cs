// Stand-in for Microsoft.AspNet.WebApi.Cors: HttpConfiguration.EnableCors().
namespace System.Web.Http
{
    public static class CorsHttpConfigurationExtensions
    {
        /// <summary>
        /// Turns on the CORS policies that controllers declare with [EnableCors]. The project
        /// declares none, so there is nothing to apply here: its cross-origin answers come from
        /// the OWIN pipeline's UseCors(CorsOptions.AllowAll), which runs before Web API.
        /// </summary>
        public static void EnableCors(this HttpConfiguration httpConfiguration)
        {
        }
    }
}
