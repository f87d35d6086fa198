/*
 * Console entry point that builds an Autofac container and takes a single backup, full or
 * differential.
 */
using Autofac;
using ConfigurationService.Repository.Setup;

namespace DatabaseBackupRestoreService
{
    public class Program
    {
        private static IContainer ContainerBuilder()
        {
            var containerBuilder = new ContainerBuilder();
            AutofacConfig.RegisterDb(containerBuilder);
            containerBuilder.RegisterType<BackupService>().AsSelf().InstancePerLifetimeScope();
            return containerBuilder.Build();
        }

        static void Main(string[] args)
        {
            // bool.Parse accepts only true or false, in any case. Other text or a missing argument
            // throws before any connection opens.
            var incremental = bool.Parse(args[0]);
            var container = ContainerBuilder();
            var backupService = container.Resolve<BackupService>();
            backupService.CreateBackup(incremental);
        }
    }
}
