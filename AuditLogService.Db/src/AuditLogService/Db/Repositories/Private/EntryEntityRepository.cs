namespace AuditLogService.Db.Repositories.Private
{
    using DorriNo.Common.Autofac;
    using DorriNo.Common.Db;
    using Data;

    /// <summary>
    ///     Sperate the private repository from the rest of the db context to tightly restrict Db access from backend only
    ///     Will be injected in every Database Access
    /// </summary>
    [InstancePerDependency]
    internal class EntryEntityRepository : RepositoryBase<AuditLogDbContext, EntryEntity>, IEntryEntityRepository
    {
        /// <summary>
        /// Adds no queries of its own; all EntryEntity access goes through RepositoryBase with the
        /// given tenant factory and access mode.
        /// </summary>
        public EntryEntityRepository(TenantDatabaseFactory<AuditLogDbContext> databaseFactory, AccessMode accessMode) :
            base(databaseFactory, accessMode)
        {
        }
    }
}
