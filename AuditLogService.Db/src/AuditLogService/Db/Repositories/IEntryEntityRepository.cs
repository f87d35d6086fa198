/*
 * Repository of EntryEntity rows over AuditLogDbContext, adding no members.
 */
using AuditLogService.Db.Data;
using DorriNo.Common.Db;


namespace AuditLogService.Db.Repositories
{
    public interface IEntryEntityRepository: IRepository<AuditLogDbContext, EntryEntity>
    {
    }
}
