/*
 * Registers Autofac factories that build HTTP clients for the four authorization service API
 * interfaces from the inherited ServiceUrl and MediaType.
 */
using Autofac;
using DorriNo.Common.Client;

namespace AuthorizationService.Client
{
    public class AuthorizationServiceModule : ClientModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(c => RestHttpClient.GetClient<IAuthenticationApi>(c, this.ServiceUrl, this.MediaType));
            // The user and role registrations also pass resolve-time parameters on to GetClient.
            builder.Register((c, p) => RestHttpClient.GetClient<IUserApi>(c, this.ServiceUrl, this.MediaType, p));
            builder.Register((c, p) => RestHttpClient.GetClient<IRoleApi>(c, this.ServiceUrl, this.MediaType, p));
            builder.Register(c => RestHttpClient.GetClient<IConfirmationTokenApi>(c, this.ServiceUrl, this.MediaType));
        }
    }
}
