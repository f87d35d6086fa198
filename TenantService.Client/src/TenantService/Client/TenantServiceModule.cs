/*
 * Registers Autofac factories that build REST clients for the tenant and license interfaces.
 */
using Autofac;
using DorriNo.Common.Client;

namespace TenantService.Client
{
	public class TenantServiceModule : ClientModule
	{
		protected override void Load(ContainerBuilder builder)
		{
			// Only this registration forwards the resolve-time parameters p to the client factory.
			builder.Register((c, p) => RestHttpClient.GetClient<ITenantApi>(c, ServiceUrl, MediaType, p));
			builder.Register(c => RestHttpClient.GetClient<ILicenseApi>(c, ServiceUrl, MediaType));
		}
	}
}
