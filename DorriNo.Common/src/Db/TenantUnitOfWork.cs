using System.Data.Entity;

namespace DorriNo.Common.Db
{
    /// <summary>
    /// Saves the read-write context of the tenant database, where more than one factory is
    /// registered for T.
    /// </summary>
    public class TenantUnitOfWork<T> : UnitOfWork<T> where T : DbContext
    {
        public TenantUnitOfWork(TenantDatabaseFactory<T> databaseFactory) : base(databaseFactory)
        {
        }
    }
}
