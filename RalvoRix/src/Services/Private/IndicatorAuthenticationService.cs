/*
 * Authenticates a device in a fixed order. It checks the shared configured password, then logs in
 * through the authentication API. If that login fails with an HTTP error, it creates the device
 * user with the Indicator and User roles of the default tenant and logs in again. It then requires
 * the user to be of indicator type with at least one tenant, activates the first tenant and
 * returns the token with that tenant id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using AuthorizationService.Client;
using AuthorizationService.Dto;
using DorriNo.Common.Autofac;
using ConfigurationService.Client;
using RalvoRix.Controllers;

namespace RalvoRix.Services.Private
{
    [InstancePerRequest]
    public class IndicatorAuthenticationService : IIndicatorAuthenticationService
    {
        private readonly string indicatorPassword;
        private readonly string defaultTenant;
        private readonly IAuthenticationApi authenticationApi;
        private readonly Func<bool, IUserApi> userApiProvider;
        private readonly Func<bool, IRoleApi> roleApiProvider;

        public IndicatorAuthenticationService(IAuthenticationApi authenticationApi, Func<bool, IUserApi> userApiProvider, Func<bool, IRoleApi> roleApiProvider, AppPropertiesBase appProperties)
        {
            this.authenticationApi = authenticationApi;
            this.userApiProvider = userApiProvider;
            this.roleApiProvider = roleApiProvider;
            indicatorPassword = appProperties.GetProperty(AppProperties.IndicatorPassword).Value;
            defaultTenant = appProperties.GetProperty(AppProperties.DefaultTenant).Value;
        }

        public async Task<IndicatorAuthentication> Authenticate(string indicatorId, string password)
        {
            // Every device uses the same configured password, and it is checked before any remote
            // call is made.
            if (indicatorPassword != password)
            {
                throw new UnauthorizedAccessException("Indicator is not authorized.");
            }
            AuthenticationDto authenticationDto = null;
            bool loginFailed = false;
            try
            {
                authenticationDto = await authenticationApi.Authenticate(indicatorId, password);
            }
            catch (HttpResponseException)
            {
                // if login fails create the user
                loginFailed = true;
            }
            
            // if an exception occurred add the user and log in again
            if (loginFailed)
            {
                // Only an HttpResponseException from the first login leads here; if the retry
                // fails, that exception propagates to the caller.
                await CreateIndicatorUser(indicatorId);
                authenticationDto = await authenticationApi.Authenticate(indicatorId, password);
            }

            if (authenticationDto.User.Type != UserType.Indicator)
            {
                throw new UnauthorizedAccessException("User is not an indicator.");
            }

            if (!authenticationDto.Tenants.Any())
            {
                throw new UnauthorizedAccessException("No tenant is associated with the indicator.");
            }
            // When the user belongs to several tenants, the first one is made active for the
            // returned token.
            string tenantId = authenticationDto.Tenants.First();
            await authenticationApi.SetActiveTenant(authenticationDto.Token, tenantId);
            return new IndicatorAuthentication
            {
                Token = authenticationDto.Token,
                TenantId = tenantId
            };
        }

        private async Task CreateIndicatorUser(string indicatorId)
        {
            var roleApi = roleApiProvider.Invoke(true);
            var userApi = userApiProvider.Invoke(true);
            var roles = await roleApi.GetRoles(defaultTenant);
            // Roles are matched by exact name within the default tenant; any roles that do not
            // exist there are simply not added.
            var rolesToAdd = roles.Where(role => role.Name == "Indicator" || role.Name == "User").Select(role => role.Id);
            // The user name is the device id, and the password is the shared configured password.
            var user = await userApi.AddUser(new UserDto { UserName = indicatorId, Type = UserType.Indicator }, indicatorPassword);
            await userApi.AddRoles(user.Id, rolesToAdd);
        }
    }
}
