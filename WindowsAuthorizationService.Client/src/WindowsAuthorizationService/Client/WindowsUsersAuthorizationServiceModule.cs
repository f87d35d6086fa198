/*
 * Autofac module that registers a REST client for IWindowsUsersApi, built from the inherited
 * ServiceUrl and MediaType.
 */
using Autofac;
using DorriNo.Common.Client;

namespace WindowsAuthorizationService.Client
{
    public class WindowsUsersAuthorizationServiceModule : ClientModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Under Autofac's default lifetime this factory runs on every resolve, passing the
            // context and resolve-time parameters on to GetClient.
            builder.Register(
                (c, p) =>
                    RestHttpClient.GetClient<IWindowsUsersApi>(
                        c,
                        ServiceUrl,
                        MediaType,
                        p));
        }
    }
}
