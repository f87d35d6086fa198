/*
 * Builds the event service's Autofac container and connects it to the OWIN pipeline and to Web
 * API. Register with the app builder runs the default registrations, then the optional overrides,
 * builds the container and passes it to Use. Use sets the Web API dependency resolver and adds the
 * Autofac middleware ahead of Web API. The settings passed in supply the Redis connection string,
 * the media type, the internal authorization service URL and whether the timer middleware is
 * added.
 */
using System;
using System.Reflection;
using System.Web.Http;
using Autofac;
using Autofac.Core;
using Autofac.Integration.Owin;
using Autofac.Integration.WebApi;
using AuthorizationService.Client;
using ConfigurationService.Client;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cache;
using DorriNo.Common.Web.Owin.Middleware;
using DorriNo.Common.Web.Owin.Middleware.Private;
using Owin;

namespace EventService
{
    public class AutofacConfig
    {
        /// <summary>
        /// Overrides run after the default registrations, so they replace them (the standalone host
        /// puts its DictionaryCache and in-process services there).
        /// </summary>
        public static void Register(IAppBuilder app, AppPropertiesBase appProperties, HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides = null)
        {
            var builder = new ContainerBuilder();
            Register(builder, appProperties);
            overrides?.Invoke(builder);

            // Build must come after the overrides, because registrations added to the builder
            // later would not reach this container.
            var container = builder.Build();
            Use(app, httpConfiguration, container);
        }

        public static void Register(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly(), Assembly.Load("DorriNo.Common"), Assembly.Load("DorriNo.Common.Web") });

            RegisterMiddlewares(builder, appProperties);

            // This registration exposes only RedisCache itself, not ICache, so the ICache
            // parameter of CipherTokenVerifier below is bound to it explicitly.
            builder.RegisterType<RedisCache>().WithParameter("connectionString", appProperties.GetProperty(AppPropertiesBase.RedisCacheConnectionString).StringValue()).AsSelf().SingleInstance();
            // Senders' cipher tokens are single use: their ids are remembered in Redis.
            builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces()
                .WithParameter(new ResolvedParameter((pi, ctx) => pi.ParameterType == typeof(ICache), (pi, ctx) => ctx.Resolve<RedisCache>()));

            // The one settings instance is registered under both its own type and
            // AppPropertiesBase, so components can depend on either; EventDispatcher takes
            // AppPropertiesBase.
            builder.RegisterInstance(appProperties).AsSelf().As<AppPropertiesBase>();

            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            // The authorization module gets the internal authorization URL and the same media type
            // that EventDispatcher reads for its callbacks.
            var mediaType = appProperties.GetProperty(AppPropertiesBase.MediaType).StringValue();
            var authorizationServiceUrl = appProperties.GetProperty(AppPropertiesBase.AuthorizationServiceUrlInternal).StringValue();
            builder.RegisterModule(new AuthorizationServiceModule { ServiceUrl = authorizationServiceUrl, MediaType = mediaType });
        }

        private static void RegisterMiddlewares(ContainerBuilder builder, AppPropertiesBase appProperties)
        {
            // Joined in registration order: the exception handler wraps the rest.
            builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();

            // The timer is added only when UseTimer is true.
            if (appProperties.GetProperty(AppPropertiesBase.UseTimer).BoolValue())
            {
                builder.RegisterType<TimerMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            }

            // The pattern ^/api/ matches /api/events/subscribe/x but not /swagger, or /api without
            // the trailing slash, so those requests skip the token check.
            builder.RegisterType<TokenVerifierMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
        }

        public static void Use(IAppBuilder app, HttpConfiguration httpConfiguration, ILifetimeScope container)
        {
            // Web API builds controllers through this resolver, so EventsController receives the
            // container's single EventDispatcher.
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);

            // The Autofac middleware is added before Web API so that the registered middlewares
            // see each request before the controllers do.
            app.UseAutofacMiddleware(container);
            app.UseAutofacWebApi(httpConfiguration);
            app.UseWebApi(httpConfiguration);
        }
    }
}
