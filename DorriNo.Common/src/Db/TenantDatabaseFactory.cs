using System.Data.Entity;
using DorriNo.Common.Token;

namespace DorriNo.Common.Db
{
    /// <summary>
    /// A factory over the current tenant's database: its read and write connection strings come
    /// from IUserContext.Tenant, which the tenant middleware fills for the request. A request
    /// without a tenant gets the default connection, where the registration names one.
    /// </summary>
    public class TenantDatabaseFactory<T> : DatabaseFactory<T> where T : DbContext
    {
        private readonly IUserContext userContext;
        private readonly string defaultConnection;

        public TenantDatabaseFactory(IUserContext userContext, bool logDbQueries, string defaultConnection = null) : base(logDbQueries, DatabaseType.TenantDatabase)
        {
            this.userContext = userContext;
            this.defaultConnection = defaultConnection;
        }

        protected override string ReadOnlyConnectionString => userContext.Tenant?.SqlConnectionRead ?? defaultConnection;

        protected override string ReadWriteConnectionString => userContext.Tenant?.SqlConnectionWrite ?? defaultConnection;
    }
}
