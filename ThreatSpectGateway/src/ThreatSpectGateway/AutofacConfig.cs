/*
 * Builds the Autofac container for the gateway and wires it into the OWIN and Web API pipelines.
 * Registrations cover the settings instance, attribute-marked types in this assembly and
 * DorriNo.Common, the file system, middlewares, controllers, and the authorization and measurement
 * service client modules, whose URLs and media type come from the settings. Callers either use the
 * first Register overload, which does everything, or call the second Register and then Use with a
 * container they built themselves.
 */
using Autofac;
using DorriNo.Common.Autofac;
using ConfigurationService.Client;
using log4net;
using System;
using System.IO.Abstractions;
using System.Reflection;
using System.Web.Http;
using Autofac.Builder;
using Autofac.Integration.WebApi;
using AuthorizationService.Client;
using DorriNo.Common.Web.Owin.Middleware;
using Owin;

namespace ThreatSpectGateway
{
    public class AutofacConfig
    {
        public static void Register(IAppBuilder app,AppPropertiesBase appProperties, HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides =null )
        {
            var builder = new ContainerBuilder();

            Register(builder, appProperties);

            // Overrides run after the default registrations, so anything they register for the
            // same service replaces the default, because Autofac resolves the last registration.
            overrides?.Invoke(builder);

            var container = builder.Build();

            Use(app, httpConfiguration, container);
        }

        public static void Register(ContainerBuilder builder,AppPropertiesBase appProperties)
        {
       
            builder.RegisterInstance(appProperties).AsSelf().As<AppPropertiesBase>();
            builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly(), Assembly.Load("DorriNo.Common") },true);
            builder.RegisterType<FileSystem>().AsImplementedInterfaces();

            RegisterMiddlewares(builder,appProperties);

            //register controllers
            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            // One media type from the settings is shared by both service client modules.
            var mediaType = appProperties.GetProperty(AppPropertiesBase.MediaType).StringValue();
            var authorizationServiceUrl = appProperties.GetProperty(AppPropertiesBase.AuthorizationServiceUrlInternal).StringValue();
            builder.RegisterModule(new AuthorizationServiceModule
            {
                ServiceUrl = authorizationServiceUrl,
                MediaType = mediaType
            });

            var measurementServiceUrl = appProperties.GetProperty(AppPropertiesBase.MeasurementServiceUrl).StringValue();
            builder.RegisterModule(new MeasurementService.Client.MeasurementServiceModule
            {
                ServiceUrl = measurementServiceUrl,
                MediaType = mediaType
            });
        }

        private static void RegisterMiddlewares(ContainerBuilder builder,AppPropertiesBase appProperties)
        {
            //// Add exception handling middleware
            builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();

            // Add timing middleware to the start of the pipeline
            var useTimer = appProperties.GetProperty(AppPropertiesBase.UseTimer).BoolValue();
            if (useTimer)
            {
                // PathMatch limits timing to request paths that start with /api/.
                builder.RegisterType<TimerMiddleware>().WithProperty("PathMatch", "^/api/");
            }

            // Add token storage middleware after the timer if enabled
            builder.RegisterType<TokenStoreMiddleware>().WithProperty("PathMatch", "^/api/");

        }

        public static void Use(IAppBuilder app, HttpConfiguration httpConfiguration,ILifetimeScope container)
        {
            // Controllers and their dependencies resolve from this container, which supplies the
            // per-request scopes that InstancePerRequest registrations need.
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);

            // Autofac middleware is added before Web API so that the middlewares registered in the
            // container wrap each API request.
            app.UseAutofacMiddleware(container);

            app.UseAutofacWebApi(httpConfiguration);
            app.UseWebApi(httpConfiguration);
        }
    }
}
