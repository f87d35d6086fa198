/*
 * Registers each of the eleven REST client interfaces in this namespace with Autofac. Each is
 * built through the shared RestHttpClient factory, using the ServiceUrl and MediaType members
 * inherited from ClientModule. Consumers then take the interfaces as constructor dependencies.
 */
using Autofac;
using DorriNo.Common.Client;
using RestEase;


namespace RalvoRix.Client
{
	public class RalvoRixModule : ClientModule
	{
		/// <summary>
		/// Autofac calls Load when the module is registered. An interface without a line here
		/// cannot be resolved.
		/// </summary>
		protected override void Load(ContainerBuilder builder)
		{
			// The lambda runs at resolve time. Under Autofac's default per-dependency lifetime,
			// each resolve builds a new client from the context c.
			builder.Register(c => RestHttpClient.GetClient<IIndicatorAuthenticationApi>(c, ServiceUrl, MediaType)).As<IIndicatorAuthenticationApi>();

			builder.Register(c => RestHttpClient.GetClient<IIndicatorApi>(c, ServiceUrl, MediaType)).As<IIndicatorApi>();

			builder.Register(c => RestHttpClient.GetClient<IHeartbeatApi>(c, ServiceUrl, MediaType)).As<IHeartbeatApi>();

			builder.Register(c => RestHttpClient.GetClient<ICommandApi>(c, ServiceUrl, MediaType)).As<ICommandApi>();

			builder.Register(c => RestHttpClient.GetClient<IConfigurationApi>(c, ServiceUrl, MediaType)).As<IConfigurationApi>();

			builder.Register(c => RestHttpClient.GetClient<IFactoryCalibrationApi>(c, ServiceUrl, MediaType)).As<IFactoryCalibrationApi>();

			builder.Register(c => RestHttpClient.GetClient<ISettingsTemplateApi>(c, ServiceUrl, MediaType)).As<ISettingsTemplateApi>();

			builder.Register(c => RestHttpClient.GetClient<IFileApi>(c, ServiceUrl, MediaType)).As<IFileApi>();

			builder.Register(c => RestHttpClient.GetClient<ILogApi>(c, ServiceUrl, MediaType)).As<ILogApi>();

			builder.Register(c => RestHttpClient.GetClient<IFirmwareApi>(c, ServiceUrl, MediaType)).As<IFirmwareApi>();

			builder.Register(c => RestHttpClient.GetClient<IIndicatorLibraryApi>(c, ServiceUrl, MediaType)).As<IIndicatorLibraryApi>();
		}
	}
}
