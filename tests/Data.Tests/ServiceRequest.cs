using System.Reflection;
using Autofac;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using DorriNo.Common.Token;
using TenantService.Dto;

namespace Data.Tests
{
    /// <summary>
    /// A request's container as a service builds its data part over one Db assembly: attributed types, the tenant
    /// factory of the context, the units of work, the tenant pointing at the test database.
    /// </summary>
    internal static class ServiceRequest
    {
        public static ILifetimeScope Begin<TContext>(string dbAssembly) where TContext : System.Data.Entity.DbContext
        {
            var builder = new ContainerBuilder();
            builder.RegisterAllAttributedTypes(new[] { Assembly.Load("DorriNo.Common"), Assembly.Load(dbAssembly) });
            builder.RegisterType<TenantDatabaseFactory<TContext>>().WithParameter("logDbQueries", false).AsSelf().AsImplementedInterfaces().InstancePerRequest();
            builder.RegisterGeneric(typeof(UnitOfWork<>)).AsImplementedInterfaces().InstancePerRequest();
            builder.RegisterGeneric(typeof(TenantUnitOfWork<>)).AsSelf().InstancePerRequest();
            var scope = builder.Build().BeginLifetimeScope("AutofacWebRequest");
            scope.Resolve<IUserContext>().Tenant = new TenantDto { Id = "local", SqlConnectionRead = TestDatabase.ConnectionString, SqlConnectionWrite = TestDatabase.ConnectionString };
            return scope;
        }

        public static T Repository<T>(this ILifetimeScope request, AccessMode mode = AccessMode.ReadWrite)
        {
            return request.Resolve<System.Func<AccessMode, T>>()(mode);
        }
    }
}
