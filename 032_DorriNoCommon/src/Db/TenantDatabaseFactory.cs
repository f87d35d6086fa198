using System.Data.Entity;
using DorriNo.Common.Token;

namespace DorriNo.Common.Db
{
    /// <summary>
    /// A factory over the current tenant's database: its read and write connection strings come
    /// from IUserContext.Tenant, which the tenant middleware fills for the request.
    /// </summary>
    public class TenantDatabaseFactory<T> : DatabaseFactory<T> where T : DbContext
    {
        private readonly IUserContext userContext;

        public TenantDatabaseFactory(IUserContext userContext, bool logDbQueries) : base(logDbQueries, DatabaseType.TenantDatabase)
        {
            this.userContext = userContext;
        }

        protected override string ReadOnlyConnectionString => userContext.Tenant.SqlConnectionRead;

        protected override string ReadWriteConnectionString => userContext.Tenant.SqlConnectionWrite;
    }
}
