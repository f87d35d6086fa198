using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Description;
using DorriNo.Common.Web.Extensions;
using ConfigurationService.Client;

namespace RalvoRix.Controllers
{
    [RoutePrefix("api/system")]
    public class SystemController : ApiController
    {
        private readonly AppPropertiesBase appProperties;

        public SystemController(AppPropertiesBase appProperties)
        {
            this.appProperties = appProperties;
        }

        /// <summary>
        /// Returns pong, useful for check if this instance is alive.
        /// </summary>
        /// <returns>Pong</returns>
        [HttpGet]
        [Route("ping")]
        [ResponseType(typeof(string))]
        public IHttpActionResult Ping()
        {
            return Ok("Pong");
        }

        /// <summary>
        /// Returns version information for the Service.
        /// </summary>
        /// <returns>The version number of the service.</returns>
        [HttpGet]
        [Route("version")]
        [ResponseType(typeof(string))]
        public IHttpActionResult Version()
        {
            var major = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            return Ok(major );
        }

        /// <summary>
        /// Invalidates the cached Configuration database.
        /// </summary>
        [HttpDelete]
        [Route("cache")]
        [ResponseType(typeof(void))]
        public IHttpActionResult InvalidateCache()
        {
            appProperties.Preload(true);
            return Ok();
        }

        /// <summary>
        /// Gets cluster host info.
        /// </summary>
        [HttpGet]
        [Route("hostinfo")]
        [ResponseType(typeof(string))]
        public IHttpActionResult GetHostInfo()
        {
            var hostName = Dns.GetHostName();
            // Only the first address is reported, and it may be IPv6. With no addresses it is
            // null, and the text ends in "[]".
            var ipAddress = Dns.GetHostEntry(hostName).AddressList.FirstOrDefault();
            return Ok($"{Environment.MachineName} [{ipAddress}]");
        }
    }
}
