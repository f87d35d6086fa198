/*
 * Exposes a versioned HTTP API for authentication, image capture upload and version lookup, and
 * does no work of its own. Each action builds a service from the current request through an
 * injected factory and returns that service's result. The controller also implements the same
 * service interface, so its action signatures have to stay in step with it.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Validation;
using ThreatSpectGateway.Dto;
using ThreatSpectGateway.Services;

namespace ThreatSpectGateway.Controllers
{
    [RoutePrefix("api/v1")]
    public class ThreatSpectV1Controller : DorriNoApiController, IThreatSpectV1Service
    {
        /// <summary>
        /// Called once per action with that action's request; no service instance is kept between
        /// calls.
        /// </summary>
        private readonly System.Func<HttpRequestMessage, IThreatSpectV1Service> threatSpectV1Service;

        public ThreatSpectV1Controller(System.Func<HttpRequestMessage, IThreatSpectV1Service> threatSpectV1Service)
        {
            this.threatSpectV1Service = threatSpectV1Service;
        }

        [HttpPost]
        [CheckModelForNull]
        [Route("authenticate")]
        public async Task<AuthenticationV1Dto> Authenticate(CredentialsDto credentials)
        {
            return await threatSpectV1Service(this.Request).Authenticate(credentials);
        }

        [HttpPost]
        [CheckModelForNull]
        [Route("imageCapture")]
        public async Task<AddImageCaptureResponseV1Dto> AddImageCapture(ImageCaptureV1Dto imageCaptureV1Dto)
        {

            return await threatSpectV1Service(Request).AddImageCapture(imageCaptureV1Dto);
        }

        [HttpGet]
        [Route("version")]
        public string Version()
        {
            return threatSpectV1Service(this.Request).Version();
        }
    }
}
