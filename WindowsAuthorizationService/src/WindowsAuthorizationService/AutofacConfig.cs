/*
 * Builds the Autofac container for the service and plugs it into the OWIN pipeline and Web API.
 * The first Register overload creates a builder, fills it through the second overload, lets the
 * caller replace registrations, builds the container and hands it to Use. The second overload
 * registers attributed types from three assemblies, per-request middlewares, a singleton Redis
 * cache given to the token verifier, the app properties and the API controllers. Use needs the
 * built container: it sets the Web API resolver and adds the Autofac middlewares before Web API
 * itself.
 */
using Autofac;
using Autofac.Core;
using Autofac.Integration.Owin;
using Autofac.Integration.WebApi;
using ConfigurationService.Client;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cache;
using DorriNo.Common.Web.Owin.Middleware;
using DorriNo.Common.Web.Owin.Middleware.Private;
using Owin;
using System;
using System.Reflection;
using System.Security.Authentication;
using System.Web.Http;
using WindowsAuthorizationService.Repositories;
using System.IO.Abstractions;
using AuthorizationService.Client;

namespace WindowsAuthorizationService
{
	public class AutofacConfig
	{
		public static void Register(IAppBuilder app, AppPropertiesBase appProperties, HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides = null)
		{
			var builder = new ContainerBuilder();

			Register(builder, appProperties);

			// allows to override some registrations
			if (overrides != null)
			{
				// Runs after the defaults, so a type registered again here replaces the earlier
				// registration when it is resolved as a single service.
				overrides(builder);
			}

			var container = builder.Build();

			Use(app, httpConfiguration, container);
		}

		public static void Register(ContainerBuilder builder, AppPropertiesBase appProperties)
		{
			builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly(), Assembly.Load("DorriNo.Common"), Assembly.Load("DorriNo.Common.Web") }, true);
			builder.RegisterType<FileSystem>().AsImplementedInterfaces();

			RegisterMiddlewares(builder, appProperties);

			builder.RegisterType<RedisCache>()
				.WithParameter("connectionString", appProperties.GetProperty(AppPropertiesBase.RedisCacheConnectionString).StringValue())
				.AsSelf()
				.SingleInstance();

			// Only the ICache constructor parameter is bound to the singleton RedisCache; every
			// other parameter resolves normally.
			builder.RegisterType<CipherTokenVerifier>().WithParameter(new ResolvedParameter(
				(pi, ctx) => pi.ParameterType == typeof(ICache),
				(pi, ctx) => ctx.Resolve<RedisCache>()
			)).AsImplementedInterfaces();

			builder.RegisterInstance(appProperties)
				.AsSelf()
				.As<AppPropertiesBase>();

			builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

			var mediaType = appProperties.GetProperty(AppPropertiesBase.MediaType).StringValue();
			var authorizationServiceBaseUrl = appProperties.GetProperty(AppPropertiesBase.AuthorizationServiceUrlInternal).StringValue();
			builder.RegisterModule(new AuthorizationServiceModule { ServiceUrl = authorizationServiceBaseUrl, MediaType = mediaType } );
		}

		public static void Use(IAppBuilder app, HttpConfiguration httpConfiguration, ILifetimeScope container)
		{
			httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);

			// Adds the registered OWIN middlewares ahead of Web API, so they run before the
			// controllers.
			app.UseAutofacMiddleware(container);

			app.UseAutofacWebApi(httpConfiguration);

			app.UseWebApi(httpConfiguration);
		}

		/// <summary>
		/// Each middleware gets a new instance per request; all except the exception middleware get
		/// PathMatch set to ^/api/.
		/// </summary>
		private static void RegisterMiddlewares(ContainerBuilder builder, AppPropertiesBase appProperties)
		{
	        builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();

	        if (appProperties.GetProperty(AppPropertiesBase.UseTimer).BoolValue())
	        {
	            builder.RegisterType<TimerMiddleware>()
	                .WithProperty("PathMatch", "^/api/")
	                .InstancePerRequest();
	        }

	        builder.RegisterType<TokenVerifierMiddleware>()
				.WithProperty("PathMatch", "^/api/")
				.InstancePerRequest();

			builder.RegisterType<SelectTenantDatabaseMiddleware>()
				.WithProperty("PathMatch", "^/api/")
				.InstancePerRequest();
		}
	}
}
