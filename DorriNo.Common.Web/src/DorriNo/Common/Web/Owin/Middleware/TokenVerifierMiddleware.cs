/*
 * OWIN middleware that decides who is calling and stores the result on the OWIN context for the
 * filters and middleware that run later. A bearer token is checked with the authentication service
 * and fills the user context. Without one, a cipher token is checked as single-use, and with
 * neither token the request continues anonymously. An invalid token or any error writes a 401 JSON
 * error and stops the pipeline, because BeforeNext then returns false.
 */
using System;
using System.Net;
using System.Threading.Tasks;

using AuthorizationService.Client;
using AuthorizationService.Dto;

using DorriNo.Common.Token;
using DorriNo.Common.Web.Extensions;
using DorriNo.Common.Web.Owin.Middleware.Private;

using log4net;

using Microsoft.Owin;

namespace DorriNo.Common.Web.Owin.Middleware
{
    public class TokenVerifierMiddleware : DorriNoOwinMiddleware
    {
        public enum TokenVerificationResult
        {
            TokenNotFound,
            Ok,
            CipherToken
        }

        public struct TokenVerification
        {
            public UserDto User;
            public TokenVerificationResult Result;
        }

        /// <summary>
        /// Lazy, so the authentication client is created only when a bearer token first needs
        /// verifying.
        /// </summary>
        private readonly Lazy<IAuthenticationApi> authenticationApi;
        private readonly ICipherTokenVerifier cipherTokenVerifier;
        private readonly ILog log;
        private readonly IUserContext userContext;
        
        public TokenVerifierMiddleware(
            Microsoft.Owin.OwinMiddleware next,
            Lazy<IAuthenticationApi> authenticationApi,
            ICipherTokenVerifier cipherTokenVerifier,
            ILog log,
            IUserContext userContext)
            : base(next)
        {
            this.authenticationApi = authenticationApi;
            this.cipherTokenVerifier = cipherTokenVerifier;
            this.log = log;
            this.userContext = userContext;
        }

        protected override async Task<bool> BeforeNext(IOwinContext ctx)
        {
            // A default TokenVerification has Result TokenNotFound, the enum's first member, and a
            // null User, and that is what gets stored when verification fails.
            var verification = new TokenVerification();
            var accessGranted = false;
            
            try 
            {
                var token = ctx.Request.GetBearerToken();
                if (token == null)
                {
                    token = ctx.Request.GetCipherToken();
                    if (token != null)
                    {
                        // useGuid true makes the verifier reject a token Id it has already seen,
                        // so each cipher token works once.
                        var ok = cipherTokenVerifier.VerifyToken(token, useGuid: true);
                        if (ok)
                        {
                            verification.Result = TokenVerificationResult.CipherToken;
                            accessGranted = true;
                        }
                        else
                        {
                            ctx.SetError(HttpStatusCode.Unauthorized, "Invalid cipher token.");
                        }
                    }
                    else
                    {
                        // Having no token is not an error here; the authorization filters decide
                        // later whether anonymous access is allowed.
                        verification.Result = TokenVerificationResult.TokenNotFound;
                        accessGranted = true;
                    }
                }
                else
                {
                    try
                    {
                        var user = await authenticationApi.Value.Verify(token);

                        verification.Result = TokenVerificationResult.Ok;
                        verification.User = user;

                        userContext.Token = token;
                        userContext.CurrentTenant = user.CurrentTenant;
                        
                        accessGranted = true;
                    }
                    catch (System.Web.Http.HttpResponseException)
                    {
                        // Only an HttpResponseException from Verify is reported as an invalid
                        // bearer token; every other failure goes to the outer catch.
                        ctx.SetError(HttpStatusCode.Unauthorized, "Invalid bearer token.");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error when verifying token.", ex);
                ctx.SetError(HttpStatusCode.Unauthorized, "Error when verifying token.");
            }
            finally
            {
                // Storing the verification in finally puts one on the context on every path,
                // including failures.
                ctx.SetTokenVerification(verification);
            }

            return accessGranted;
        }
    }
}
