using System.Net;
using System.Net.Http;
using System.Web.Http;

using DorriNo.Common.Web.Owin;

namespace DorriNo.Common.Web
{
    /// <summary>
    /// Base of the services' controllers: the calling user and the error answers.
    /// </summary>
    public abstract class DorriNoApiController : ApiController
    {
        /// <summary>
        /// The user name of the verified bearer token; null for cipher-token and anonymous callers.
        /// </summary>
        protected string GetUserName()
        {
            return Request.GetOwinContext().GetTokenVerification().User?.UserName;
        }

        protected HttpResponseException NotFoundException(string message)
        {
            return Request.CustomException(HttpStatusCode.NotFound, message);
        }

        protected HttpResponseException BadRequestException(string message)
        {
            return Request.CustomException(HttpStatusCode.BadRequest, message);
        }

        protected HttpResponseException UnauthorizedException(string message)
        {
            return Request.UnauthorizedException(message);
        }

        protected HttpResponseException ForbiddenException(string message)
        {
            return Request.ForbiddenException(message);
        }

        protected HttpResponseException CustomException(HttpStatusCode statusCode, string message)
        {
            return Request.CustomException(statusCode, message);
        }
    }
}
