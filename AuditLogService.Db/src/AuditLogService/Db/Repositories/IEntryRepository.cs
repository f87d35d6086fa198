/*
 * Repository contract for Entry over AuditLogDbContext, adding an existence check, a queryable
 * list and a lookup by typed id.
 */
using System.Linq;
using AuditLogService.Db.Data;
using DorriNo.Common.Db;


namespace AuditLogService.Db.Repositories
{
    public interface IEntryRepository: IRepository<AuditLogDbContext, Entry>
    {
        bool Exists(EntryId id);
        IQueryable<Entry> GetEntries();
        Entry Get(EntryId id);
    }
}
