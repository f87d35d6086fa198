using System.Data.Entity;

namespace DorriNo.Common.Db
{
    /// <summary>
    /// The type parameter ties the unit of work to one DbContext type.
    /// </summary>
    public interface IUnitOfWork<T> where T : DbContext
    {
        void SaveChanges();
    }
}
