/*
 * Provides three GET diagnostics under api/system: a fixed "Pong" for liveness, the executing
 * assembly's version, and the machine name with one host address.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;

namespace IndicatorGatewayApi.Other
{
    [RoutePrefix("api/system")]
    public class SystemController : ApiController
    {

        /// <summary>
        /// Ping implementation for liveness check
        /// </summary>
        [HttpGet]
        [Route("ping")]
        [ResponseType(typeof(string))]
        public IHttpActionResult Ping()
        {
            return Ok("Pong");
        }

        /// <summary>
        /// Returns the version of the software 
        /// </summary>
        [HttpGet]
        [Route("version")]
        [ResponseType(typeof(string))]
        public IHttpActionResult Version()
        {
            return Ok(Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }

        /// <summary>
        /// Returns the hostname and IPAddress
        /// </summary>
        [HttpGet]
        [Route("hostinfo")]
        [ResponseType(typeof(string))]
        public IHttpActionResult GetHostInfo()
        {
            // Takes the first address DNS returns for the host, which may be IPv6; with no
            // addresses the brackets come out empty.
            var ipAddress = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault();
            return Ok($"{Environment.MachineName} [{ipAddress}]");
        }
    }
}
