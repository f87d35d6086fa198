/*
 * Registers RestoreService as the IRestoreService implementation, with one instance per Autofac
 * lifetime scope.
 */
using Autofac;
using System.Reflection;
using Module = Autofac.Module;

namespace DatabaseBackupRestoreService.Setup
{
    public class AutofacConfig
    {
        public static void Register(ContainerBuilder builder)
        {
            builder.RegisterType<RestoreService>().As<Interfaces.IRestoreService>().InstancePerLifetimeScope();
        }

    }
}
