using System.Data.Entity;

namespace DorriNo.Common.Db
{
    /// <summary>
    /// Saves the read-write context of the database factory registered for T.
    /// </summary>
    public class UnitOfWork<T> : IUnitOfWork<T> where T : DbContext
    {
        private readonly IDatabaseFactory<T> databaseFactory;

        public UnitOfWork(IDatabaseFactory<T> databaseFactory)
        {
            this.databaseFactory = databaseFactory;
        }

        public void SaveChanges()
        {
            databaseFactory.Get(AccessMode.ReadWrite).SaveChanges();
        }
    }
}
