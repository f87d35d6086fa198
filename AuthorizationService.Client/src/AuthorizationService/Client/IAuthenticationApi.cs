/*
 * Declares the authentication endpoints as a RestEase interface, where each method maps to an HTTP
 * verb and route. [Path] arguments are substituted into the route and [Query] arguments are sent
 * in the query string. Most calls after Authenticate take a token as a route segment.
 */
using AuthorizationService.Dto;
using RestEase;
using System.Threading.Tasks;

namespace AuthorizationService.Client
{
    public interface IAuthenticationApi
    {
        [Get("/api/authentication/authenticate/{user}")]
        Task<AuthenticationDto> Authenticate([Path] string user, [Query("password")] string password);

        [Get("/api/authentication/currentUser")]
        Task<UserDto> GetCurrentUser();

        [Get("/api/authentication/adminunlock")]
        Task<bool> IsAdminUnlockActive();

        [Get("/api/authentication/verify/{token}")]
        Task<UserDto> Verify([Path] string token);

        [Delete("/api/authentication/tokens/{token}")]
        Task Invalidate([Path] string token);

        /// <summary>
        /// Context and object default to null, so callers can check a role with just the token and
        /// role name.
        /// </summary>
        [Get("/api/authentication/verify/{token}/{role}")]
        Task<bool> VerifyRole([Path] string token, [Path] string role, [Query("context")] string context = null, [Query("object")] string @object = null);

        [Put("/api/authentication/tokens/{token}/{tenant}")]
        Task SetActiveTenant([Path] string token, [Path] string tenant);

        [Get("/api/authentication/tokens/{token}/tenant")]
        Task<TenantIdDto> GetActiveTenant([Path] string token);
    }
}
