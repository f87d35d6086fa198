using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace DorriNo.Common.Web
{
    /// <summary>
    /// Exceptions to throw from filters and controllers; Web API answers them with the status and
    /// a {"Message": message} body.
    /// </summary>
    public static class HttpRequestMessageExtensions
    {
        public static HttpResponseException CustomException(this HttpRequestMessage request, HttpStatusCode statusCode, string message)
        {
            return new HttpResponseException(request.CreateErrorResponse(statusCode, message));
        }

        public static HttpResponseException ForbiddenException(this HttpRequestMessage request, string message)
        {
            return request.CustomException(HttpStatusCode.Forbidden, message);
        }

        public static HttpResponseException UnauthorizedException(this HttpRequestMessage request, string message)
        {
            return request.CustomException(HttpStatusCode.Unauthorized, message);
        }
    }
}
