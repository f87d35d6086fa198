/*
 * Starts the standalone host. It installs a certificate validation callback and initialises the
 * database through a resolved DatabaseInitialiser, then builds the OWIN pipeline. The pipeline
 * enables CORS, sets up AutoMapper globally for every hosted service and mounts each service under
 * its own path prefix. Most branches get a fresh HttpConfiguration and a container built by that
 * service's own AutofacConfig, with StandaloneOverrides applied to its builder. The
 * StandaloneEvents branch instead reuses the container this class was built from.
 * DatabaseAttachment has to be set before Configure is called.
 */
using Autofac;
using AuthorizationService.Client;
using AutoMapper;
using DorriNo.Common;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cache;
using ConfigurationService.Client;
using EventService.Client;
using Microsoft.Owin.Cors;
using Owin;
using RalvoRix.Client;
using DorriNo.StandaloneApp.Backend.Services;
using DorriNo.Common.Web.Owin.Middleware.Private;
using DorriNo.StandaloneApp.Backend.Services.Firmwares;
using DorriNo.Common.Client;
using DorriNo.StandaloneApp.Backend.Initialisation.Database;
using System.Net;
using System.Net.Security;
using System.Web.Http;
using TenantService.Client;

namespace DorriNo.StandaloneApp.Backend.Initialisation
{
	[SingleInstance]
	public class Configuration
	{
		private ILifetimeScope Container { get; }
		/// <summary>
		/// Passed straight to InitialiseDatabase, so it must be assigned before Configure runs.
		/// </summary>
		public DatabaseAttachments DatabaseAttachment { get; set; }
		/// <summary>
		/// Holds InitialiseDatabase's result; it stays false until Configure has run.
		/// </summary>
		public bool CreatedDatabase { get; private set; }

		public Configuration(ILifetimeScope container)
		{
			Container = container;
		}

		public void Configure(IAppBuilder appBuilder)
		{
			ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) =>
				sslPolicyErrors == SslPolicyErrors.None || (sender as HttpWebRequest)?.RequestUri.IsLoopback == true;

			var databaseInitialiser = Container.Resolve<DatabaseInitialiser>();
			// The database is initialised before any branch is mapped, so no service is reachable
			// until this returns.
			CreatedDatabase = databaseInitialiser.InitialiseDatabase(DatabaseAttachment);

			Use(appBuilder);
		}

		private void Use(IAppBuilder appBuilder)
		{
			// Added ahead of every Map call so CORS handling, which allows any origin, applies to
			// all branches.
			appBuilder.UseCors(CorsOptions.AllowAll);

			// The static AutoMapper configuration is process-wide, so the map configs of every
			// hosted service are gathered in this single Initialize call.
			Mapper.Initialize(cfg =>
			{
				MeasurementService.MapperConfig.Configure(cfg);
				WindowsAuthorizationService.MapperConfig.Configure(cfg);
				EventService.MapperConfig.Configure(cfg);
				CaseReportService.MapperConfig.Configure(cfg);
				RalvoRix.MapperConfig.Configure(cfg);
				AuditLogService.MapperConfig.Configure(cfg);
				WebAppGatewayApi.MapperConfig.Configure(cfg);
				IndicatorGatewayApi.MapperConfig.Configure(cfg);
				ThreatSpectGateway.MapperConfig.Configure(cfg);
				WindowsLogService.Configs.MapperConfig.Configure(cfg);

				// Lets several of the configs above add to the same type map instead of failing on
				// a duplicate.
				cfg.Advanced.AllowAdditiveTypeMapCreation = true;
			});
			// Throws at startup if any configured map leaves a destination member unmapped, rather
			// than failing on first use.
			Mapper.AssertConfigurationIsValid();

			// Each branch gets its own HttpConfiguration so formatters, routes and the dependency
			// resolver of one service don't touch another.
			appBuilder.Map("/EventService", map =>
			{
				var httpConfiguration = new HttpConfiguration();
				EventService.WebApiConfig.Register(httpConfiguration);
				EventService.AutofacConfig.Register(map, AppProperties.Instance, httpConfiguration, StandaloneOverrides);
				EventService.SwaggerConfig.Register(httpConfiguration);
			});
			appBuilder.Map("/IndicatorService", map =>
			{
				var httpConfiguration = new HttpConfiguration();
				RalvoRix.WebApiConfig.Register(httpConfiguration);
				RalvoRix.AutofacConfig.Register(map, AppProperties.Instance, httpConfiguration, StandaloneOverrides);
				RalvoRix.SwaggerConfig.Register(httpConfiguration);
			});
			appBuilder.Map("/MeasurementService", map =>
			{
				var httpConfiguration = new HttpConfiguration();
				MeasurementService.WebApiConfig.Register(httpConfiguration);
				MeasurementService.AutofacConfig.Register(map, AppProperties.Instance, httpConfiguration, StandaloneOverrides);
				MeasurementService.SwaggerConfig.Register(httpConfiguration);
			});
			appBuilder.Map("/BlobRepositoryService", map =>
			{
				var httpConfiguration = new HttpConfiguration();
				BlobRepositoryService.WebApiConfig.Register(httpConfiguration);
				BlobRepositoryService.AutofacConfig.Register(map, AppProperties.Instance, httpConfiguration, StandaloneOverrides);
				BlobRepositoryService.SwaggerConfig.Register(httpConfiguration);
			});
			appBuilder.Map("/CaseReportService", map =>
			{
				var httpConfiguration = new HttpConfiguration();
				CaseReportService.WebApiConfig.Register(httpConfiguration);
				CaseReportService.AutofacConfig.Register(map, AppProperties.Instance, httpConfiguration, StandaloneOverrides);
				CaseReportService.SwaggerConfig.Register(httpConfiguration);
			});
			appBuilder.Map("/AuditLogService", map =>
			{
				var httpConfiguration = new HttpConfiguration();
				AuditLogService.WebApiConfig.Register(httpConfiguration);
				AuditLogService.AutofacConfig.Register(map, AppProperties.Instance, httpConfiguration, StandaloneOverrides);
				AuditLogService.SwaggerConfig.Register(httpConfiguration);
			});

			// Katana's Map runs its configuration delegate immediately, so the removal of this key
			// is seen only by the gateway registrations that follow, not by the six service
			// branches above.
			appBuilder.Properties.Remove("AutofacMiddelwareRegistered");
			appBuilder.Map("/IndicatorGateway", map =>
			{
				var httpConfiguration = new HttpConfiguration();
				IndicatorGatewayApi.WebApiConfig.Register(httpConfiguration);
				IndicatorGatewayApi.AutofacConfig.Register(map, AppProperties.Instance, httpConfiguration, StandaloneOverrides);
				IndicatorGatewayApi.SwaggerConfig.Register(httpConfiguration);
			});
			appBuilder.Map("/WebGateway", map =>
			{
				var httpConfiguration = new HttpConfiguration();
				WebAppGatewayApi.WebApiConfig.Register(httpConfiguration);
				// WebGateway is the only branch that keeps the container returned by Register. It
				// needs it to resolve the IEventClient that EventConfig.Configure is given.
				var containerWebApp = WebAppGatewayApi.AutofacConfig.Register(map, AppProperties.Instance, httpConfiguration, StandaloneOverrides);
				WebAppGatewayApi.SwaggerConfig.Register(httpConfiguration);
				WebAppGatewayApi.EventConfig.Configure(map, AppProperties.Instance, containerWebApp.Resolve<IEventClient>());
			});
			appBuilder.Map("/ThreatSpectGateway", map =>
			{
				var httpConfiguration = new HttpConfiguration();
				ThreatSpectGateway.WebApiConfig.Register(httpConfiguration);
				ThreatSpectGateway.AutofacConfig.Register(map, AppProperties.Instance, httpConfiguration, StandaloneOverrides);
				ThreatSpectGateway.SwaggerConfig.Register(httpConfiguration);
			});
			appBuilder.Map("/StandaloneEvents", map =>
			{
				var httpConfiguration = new HttpConfiguration();
				WebApiConfig.Register(httpConfiguration);
				// Uses this project's WebApiConfig and AutofacConfig.Use with the outer Container,
				// so its controllers come from the registrations made in the AutofacConfig module.
				AutofacConfig.Use(map, httpConfiguration, Container);
			});
			// This branch and the two after it register no Swagger configuration.
			appBuilder.Map("/WindowsAuthorizationService", map =>
			{
				var httpConfiguration = new HttpConfiguration();
				WindowsAuthorizationService.WebApiConfig.Register(httpConfiguration);
				WindowsAuthorizationService.AutofacConfig.Register(map, AppProperties.Instance, httpConfiguration, StandaloneOverrides);
			});
			appBuilder.Map("/WindowsLogService", map =>
			{
				var httpConfiguration = new HttpConfiguration();
				WindowsLogService.Configs.WebApiConfig.Register(httpConfiguration);
				WindowsLogService.Configs.AutofacConfig.Register(map, AppProperties.Instance, httpConfiguration, StandaloneOverrides);
			});
            appBuilder.Map("/DatabaseBackupService", map =>
            {
			    var httpConfiguration = new HttpConfiguration();
			    global::DatabaseBackupService.WebApiConfig.Register(httpConfiguration);
			    global::DatabaseBackupService.AutofacConfig.Register(map, AppProperties.Instance, httpConfiguration, StandaloneOverrides);
            });
		}

		/// <summary>
		/// Passed as a callback to every service's AutofacConfig.Register and run once per branch
		/// against that service's builder. Each service container therefore gets these
		/// registrations on top of its own.
		/// </summary>
		private void StandaloneOverrides(ContainerBuilder builder)
		{
			// Resolved from the outer container and registered as an instance, so every service
			// container shares the same ISettings object.
			var settings = Container.Resolve<ISettings>();
			builder.RegisterInstance(settings);
			// These three APIs resolve to null in every service container, so code there can't
			// call them in standalone mode.
			builder.Register<IAuthenticationApi>(c => null);
			builder.Register<IFirmwareApi>(c => null);
			builder.Register<ITenantApi>(c => null);
			// SingleInstance is scoped to the container being built, so each service container
			// gets its own DictionaryCache.
			builder.RegisterType<DictionaryCache>().AsSelf().AsImplementedInterfaces().SingleInstance();
			builder.RegisterType<ContentService>().AsImplementedInterfaces();
			builder.RegisterType<LicenseService>().AsImplementedInterfaces();
			builder.RegisterType<AuthenticationService>().AsImplementedInterfaces();
			builder.RegisterType<GatewayFirmwareService>().AsImplementedInterfaces();
			builder.RegisterType<IndicatorFirmwareService>().AsImplementedInterfaces();
			builder.RegisterType<FirmwareV1Service>().AsImplementedInterfaces();
			builder.RegisterType<Services.TenantService>().AsImplementedInterfaces();
			builder.RegisterType<StandaloneFactoryCalibrationService>().AsImplementedInterfaces();
			builder.RegisterType<FirmwareCheckService>().AsImplementedInterfaces();
			builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces();
		}
	}
}
