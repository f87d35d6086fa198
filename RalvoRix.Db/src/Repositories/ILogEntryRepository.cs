/*
 * Adds a query of one indicator's log entries, left as IQueryable for further filtering.
 */
using System.Linq;
using DorriNo.Common.Db;
using RalvoRix.Db.Data;

namespace RalvoRix.Db.Repositories
{
    public interface ILogEntryRepository : IRepository<NorviViaDbContext, LogEntry>
    {
        IQueryable<LogEntry> GetByIndicatorId(string indicatorId);
    }
}
