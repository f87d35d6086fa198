/*
 * Adds per-indicator command queries, optionally filtered by status, returned as IQueryable so
 * callers can refine them before they run, plus checks for any new or processing commands.
 */
using System.Linq;
using DorriNo.Common;
using DorriNo.Common.Db;
using RalvoRix.Db.Data;

namespace RalvoRix.Db.Repositories
{
    public interface IIndicatorCommandRepository : IRepository<NorviViaDbContext, IndicatorCommand>
    {
        IQueryable<IndicatorCommand> GetCommands(string indicatorId);
        IQueryable<IndicatorCommand> GetCommands(string indicatorId, IndicatorCommandStatus status);
        bool AnyNew(string indicatorId);
        bool AnyProcessing(string indicatorId);
    }
}
