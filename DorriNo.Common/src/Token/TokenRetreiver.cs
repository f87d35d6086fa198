using System.Net.Http;

namespace DorriNo.Common.Token
{
    public static class TokenRetreiver
    {
        /// <summary>
        /// The token of an "Authorization: Bearer &lt;token&gt;" header, or null.
        /// </summary>
        public static string GetBearerToken(HttpRequestMessage request)
        {
            var authorization = request.Headers.Authorization;
            return authorization != null && authorization.Scheme == "Bearer" ? authorization.Parameter : null;
        }
    }
}
