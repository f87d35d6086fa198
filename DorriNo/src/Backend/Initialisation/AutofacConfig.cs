/*
 * Registers this app's own services in Autofac and hosts Web API on a container built from them.
 * Load pulls attributed types from two shared assemblies and adds a file system abstraction. It
 * adds client modules for three remote services, each given a URL from AppProperties and one
 * shared media type. It also adds a tenant database factory, an EventClient named "Standalone" and
 * this assembly's API controllers. The static Use method then plugs an already built container
 * into an OWIN branch.
 */
using Autofac;
using Autofac.Integration.WebApi;
using DorriNo.Common;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using ConfigurationService.Client;
using EventService.Client;
using Owin;
using RalvoRix.Client;
using RalvoRix.Db;
using DorriNo.Common.Client;
using System.IO.Abstractions;
using System.Reflection;
using System.Web.Http;
using BlobRepositoryService.Client;

namespace DorriNo.StandaloneApp.Backend.Initialisation
{
    public class AutofacConfig : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterAllAttributedTypes(
                new[] { Assembly.Load("DorriNo.Common"), Assembly.Load("DorriNo.Common.Web") },
                true);

            builder.RegisterType<FileSystem>().AsImplementedInterfaces();

            var appProperties = AppProperties.Instance;

            // The media type is read once and handed to all three client modules below.
            var mediaType = appProperties.GetProperty(AppPropertiesBase.MediaType).StringValue();

            var ralvoRixUrl = appProperties.GetProperty(AppPropertiesBase.RalvoRixUrl).StringValue();
            builder.RegisterModule(new RalvoRixModule
            {
                ServiceUrl = ralvoRixUrl,
                MediaType = mediaType
            });
            var blobRepositoryServiceUrl = appProperties.GetProperty(AppPropertiesBase.BlobRepositoryServiceUrl).StringValue();
            builder.RegisterModule(new BlobRepositoryServiceModule
            {
                ServiceUrl = blobRepositoryServiceUrl,
                MediaType = mediaType
            });

            var serviceName = "Standalone";
            // Autofac matches "logDbQueries" to the factory's constructor parameter by name.
            // Registering AsSelf as well lets callers ask for the concrete factory type as well as
            // its interfaces.
            builder.RegisterType<TenantDatabaseFactory<NorviViaDbContext>>().AsSelf().WithParameter("logDbQueries", true).AsImplementedInterfaces();

            var eventServiceUrl = appProperties.GetProperty(AppPropertiesBase.EventServiceUrl).StringValue();
            builder.RegisterModule(new EventServiceModule
            {
                ServiceUrl = eventServiceUrl,
                MediaType = mediaType
            });
            // The "serviceName" parameter is matched by name, so renaming the constructor argument
            // would break this registration.
            builder.RegisterType<EventClient>()
                   .AsImplementedInterfaces()
                   .WithParameter("serviceName", serviceName);

            // Register controllers
            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());
        }

        public static void Use(IAppBuilder app, HttpConfiguration httpConfiguration, ILifetimeScope container)
        {
            // The resolver is set before the middleware so Web API builds controllers from this
            // container.
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);

            // The Autofac middleware must come before UseAutofacWebApi so the per-request lifetime
            // scope it opens is the one Web API resolves from; UseWebApi goes last to receive the
            // request.
            app.UseAutofacMiddleware(container);
            app.UseAutofacWebApi(httpConfiguration);
            app.UseWebApi(httpConfiguration);
        }
    }
}
