/*
 * Operational endpoints under api/system: a liveness ping, the executing assembly version,
 * reloading application properties through Preload on DELETE cache, and the host name with its
 * first resolved address.
 */
using ConfigurationService.Client;
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Description;

namespace MeasurementService.Controllers
{
    [RoutePrefix("api/system")]
    public class SystemController : ApiController
    {
        private readonly AppPropertiesBase appProperties;

        public SystemController(AppPropertiesBase appProperties)
        {
            this.appProperties = appProperties;
        }

        [HttpGet]
        [Route("ping")]
        [ResponseType(typeof(string))]
        public IHttpActionResult Ping()
        {
            return Ok("Pong");
        }

        [HttpGet]
        [Route("version")]
        [ResponseType(typeof(string))]
        public IHttpActionResult Version()
        {
            return Ok(Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }

        [HttpDelete]
        [Route("cache")]
        [ResponseType(typeof(void))]
        public IHttpActionResult InvalidateCache()
        {
            // Invalidation reloads the properties rather than just clearing them.
            appProperties.Preload();
            return Ok();
        }

        [HttpGet]
        [Route("hostinfo")]
        [ResponseType(typeof(string))]
        public IHttpActionResult GetHostInfo()
        {
            // FirstOrDefault gives null when no address resolves, which leaves the brackets empty.
            return Ok($"{Environment.MachineName} [{Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault()}]");
        }
    }
}
