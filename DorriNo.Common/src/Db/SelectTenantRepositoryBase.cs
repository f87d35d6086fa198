using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace DorriNo.Common.Db
{
    /// <summary>
    /// A repository that works on the spec store or on the tenant database: of the registered
    /// factories, the spec store's for DatabaseType.SpecStore, else the tenant's.
    /// </summary>
    public abstract class SelectTenantRepositoryBase<TContext, TEntity> : RepositoryBase<TContext, TEntity> where TContext : DbContext where TEntity : class
    {
        protected SelectTenantRepositoryBase(IEnumerable<IDatabaseFactory<TContext>> databaseFactories, AccessMode accessMode, DatabaseType databaseType)
            : base(Select(databaseFactories, databaseType), accessMode)
        {
        }

        private static IDatabaseFactory<TContext> Select(IEnumerable<IDatabaseFactory<TContext>> databaseFactories, DatabaseType databaseType)
        {
            var wanted = databaseType == DatabaseType.SpecStore ? DatabaseType.SpecStore : DatabaseType.TenantDatabase;
            return databaseFactories.First(f => f.DatabaseType == wanted);
        }
    }
}
