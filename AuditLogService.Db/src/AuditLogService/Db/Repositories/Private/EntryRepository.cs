namespace AuditLogService.Db.Repositories.Private
{
    using System.Data.Entity;
    using System.Linq;
    using DorriNo.Common.Autofac;
    using DorriNo.Common.Db;
    using Data;

    /// <summary>
    ///     Sperate the private repository from the rest of the db context to tightly restrict Db access from backend only
    ///     Will be injected in every Database Access
    /// </summary>
    [InstancePerDependency]
    internal class EntryRepository : RepositoryBase<AuditLogDbContext, Entry>, IEntryRepository
    {
        public EntryRepository(TenantDatabaseFactory<AuditLogDbContext> databaseFactory, AccessMode accessMode) : base(
            databaseFactory, accessMode)
        {
        }

        public bool Exists(EntryId id)
        {
            // Checks for a matching row without loading the entry.
            return Query(r=>r.IdInt == id.Value).Any();
        }

        public Entry Get(EntryId id)
        {
            // Returns null when no entry has this id and throws if several do. Scope loads in the
            // same query.
            return Query(r => r.IdInt == id.Value).Include(r=>r.Scope).SingleOrDefault();
        }

        public IQueryable<Entry> GetEntries()
        {
            // Returned unexecuted, so callers can narrow it before it runs.
            return Query().Include(r=>r.Scope);
        }
    }
}
