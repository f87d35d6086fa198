using System.Data.Entity;

namespace DorriNo.Common.Db
{
    /// <summary>
    /// Gives the context of one database for an access mode; the same instance for the same mode
    /// during the factory's lifetime (one request), so that a unit of work saves what the
    /// repositories changed.
    /// </summary>
    public interface IDatabaseFactory<T> where T : DbContext
    {
        DatabaseType DatabaseType { get; }

        T Get(AccessMode accessMode);
    }
}
