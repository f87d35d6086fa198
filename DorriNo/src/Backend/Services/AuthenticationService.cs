/*
 * Answers authentication for the standalone app from settings instead of a remote service. Logging
 * in with the configured local login yields the plain user, which is upgraded to the admin user
 * and admin token when the admin password validates; every other login name yields the indicator
 * user. Tokens come from settings, and Verify maps a token back to a user by comparing it with
 * them, so no session state is kept and invalidation does nothing. Only the single local tenant is
 * accepted.
 */
using AuthorizationService.Client;
using AuthorizationService.Dto;
using DorriNo.Common.Token;
using System.Threading.Tasks;
using DorriNo.Common.Audit;

namespace DorriNo.StandaloneApp.Backend.Services
{
    public class AuthenticationService : IAuthenticationApi
    {
        private ISettings _settings;
        private readonly IUserContext _userContext;

        public AuthenticationService(ISettings settings, IUserContext userContext)
        {
            _settings = settings;
            _userContext = userContext;
        }

        public Task<AuthenticationDto> Authenticate(string user, string password)
        {
            // The comparison is exact and case-sensitive.
            if (user == _settings.LocalUserLogin)
            {
                var authenticationDto = new AuthenticationDto
                {
                    User = _settings.User,
                    Tenants = new[] { _settings.Tenant.Id },
                    Token = _settings.UserToken
                };

                // Replaces the user and the token together, so that Verify later maps this token
                // to the admin user.
                if (Authorization.AdminPassword.Validate(password))
                {
                    authenticationDto.User = _settings.AdminUser;
                    authenticationDto.Token = _settings.AdminUserToken;
                }

                return Task.FromResult(authenticationDto);
            }

            // Any other login name, including null, gets the indicator identity.
            return Task.FromResult(new AuthenticationDto
            {
                User = _settings.IndicatorUser,
                Tenants = new[] { _settings.Tenant.Id },
                Token = _settings.IndicatorToken
            });
        }

        public Task<UserDto> GetCurrentUser()
        {
            return Verify(_userContext.Token);
        }

        public Task<UserDto> Verify(string token)
        {
            UserDto user = null;

            // The indicator token is checked first; a token that matches neither the indicator
            // token nor the admin token, including null, resolves to the plain user.
            if (token == _settings.IndicatorToken)
            {
                user = _settings.IndicatorUser;
            }
            else if (!string.IsNullOrWhiteSpace(_settings.AdminUserToken) && token == _settings.AdminUserToken)
            {
                user = _settings.AdminUser;
            }
            else
            {
                user = _settings.User;
            }

            return Task.FromResult(user);
        }

        public Task Invalidate(string token)
        {
            // Tokens are fixed values, so there is nothing to revoke.
            return Task.CompletedTask;
        }

        public Task<bool> VerifyRole(string token, string role, string context = null, string @object = null)
        {
            throw new System.NotSupportedException();
        }

        public Task SetActiveTenant(string token, string tenant)
        {
            // Any tenant other than the local id, including null, throws NotSupportedException.
            if (tenant != _settings.Tenant.Id)
            {
                throw new System.NotSupportedException($"Only {_settings.Tenant.Id} is supported.");
            }

            return Task.CompletedTask;
        }

        public Task<TenantIdDto> GetActiveTenant(string token)
        {
            return Task.FromResult(new TenantIdDto { TenantId = _settings.Tenant.Id });
        }

        public Task<bool> IsAdminUnlockActive()
        {
            return Task.FromResult(Authorization.AdminPassword.RestrictedOpsEnabled);
        }
    }
}
