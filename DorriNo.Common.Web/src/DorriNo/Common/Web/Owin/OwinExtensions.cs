using System.Diagnostics;

using DorriNo.Common.Web.Owin.Middleware;

using Microsoft.Owin;

namespace DorriNo.Common.Web.Owin
{
    public static class OwinExtensions
    {
        private const string TokenVerificationKey = "DorriNo.TokenVerification";
        private const string TimerKey = "DorriNo.Timer";

        /// <summary>
        /// The result TokenVerifierMiddleware stored; a request it did not see reads as TokenNotFound.
        /// </summary>
        public static TokenVerifierMiddleware.TokenVerification GetTokenVerification(this IOwinContext context)
        {
            return context.Get<TokenVerifierMiddleware.TokenVerification>(TokenVerificationKey);
        }

        public static void SetTokenVerification(this IOwinContext context, TokenVerifierMiddleware.TokenVerification verification)
        {
            context.Set(TokenVerificationKey, verification);
        }

        public static Stopwatch GetTimer(this IOwinContext context)
        {
            return context.Get<Stopwatch>(TimerKey);
        }

        public static void SetTimer(this IOwinContext context, Stopwatch timer)
        {
            context.Set(TimerKey, timer);
        }

        /// <summary>
        /// The token of an "Authorization: Bearer &lt;token&gt;" header (as the REST clients write it), or null.
        /// </summary>
        public static string GetBearerToken(this IOwinRequest request)
        {
            return GetToken(request, "Bearer ");
        }

        /// <summary>
        /// The token of an "Authorization: Cipher &lt;token&gt;" header, or null.
        /// </summary>
        public static string GetCipherToken(this IOwinRequest request)
        {
            return GetToken(request, "Cipher ");
        }

        private static string GetToken(IOwinRequest request, string scheme)
        {
            var authorization = request.Headers["Authorization"];

            return authorization != null && authorization.StartsWith(scheme) ? authorization.Substring(scheme.Length).Trim() : null;
        }
    }
}
