/*
 * Registers the configuration context, repository and backup service with an Autofac container
 * builder. RegisterDb must run before the container is built.
 */
using Autofac;
using ConfigurationService.Repository.Data;
using ConfigurationService.Repository.Interfaces;

namespace ConfigurationService.Repository.Setup
{
    public class AutofacConfig
    {
        public static void RegisterDb(ContainerBuilder builder)
        {
            // Because all three are registered per lifetime scope, the service and repository
            // resolved in one scope share one context instance.
            builder.RegisterType<ConfigurationRepository>()
               .As<IConfigurationRepository>()
               .InstancePerLifetimeScope();

            builder.RegisterType<ConfigurationDbContext>()
                .AsSelf()
                .InstancePerLifetimeScope();

            builder.RegisterType<DatabaseBackupConfigurationService>()
               .As<IDatabaseBackupConfigurationService>()
               .InstancePerLifetimeScope();
        }
    }
}
