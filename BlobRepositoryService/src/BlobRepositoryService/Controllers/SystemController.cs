/*
 * Exposes operational endpoints: a liveness ping, the executing assembly's version, a cache reset
 * that calls Preload(true) on the app properties, and host information. None of them touch blob
 * repositories; all of them answer 200 with a string or no body.
 */
using System.Linq;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Description;
using ConfigurationService.Client;

namespace BlobRepositoryService.Controllers {
  [RoutePrefix("api/system")]
  public class SystemController : ApiController {
    private readonly AppPropertiesBase appProperties;

    public SystemController(AppPropertiesBase appProperties) {
      this.appProperties = appProperties;
    }

    [HttpGet]
    [Route("ping")]
    [ResponseType(typeof(string))]
    public IHttpActionResult Ping() {
      return Ok("Pong");
    }

    [HttpGet]
    [Route("version")]
    [ResponseType(typeof(string))]
    public IHttpActionResult Version() {
      return Ok(Assembly.GetExecutingAssembly().GetName().Version.ToString());
    }

    [HttpDelete]
    [Route("cache")]
    [ResponseType(typeof(void))]
    public IHttpActionResult InvalidateCache() {
      appProperties.Preload(true);
      return Ok();
    }

    [HttpGet]
    [Route("hostinfo")]
    [ResponseType(typeof(string))]
    public IHttpActionResult GetHostInfo() {
      // FirstOrDefault gives null when the host name resolves to no addresses, and the brackets
      // are then empty.
      return Ok($"{System.Environment.MachineName} [{System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList.FirstOrDefault()}]");
    }
  }
}
