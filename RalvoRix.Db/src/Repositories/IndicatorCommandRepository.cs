/*
 * Answers per-indicator questions about stored commands by passing filters to the base class's
 * Query, which combines the indicator id with a command status. The GetCommands overloads return
 * queries that have not run yet, so callers can add more filters before anything executes. AnyNew
 * and AnyProcessing instead return a yes or no answer straight away. AnyProcessing counts Pending
 * and Processing together as commands in progress.
 */
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using RalvoRix.Db.Data;
using System.Linq;

namespace RalvoRix.Db.Repositories
{
    /// <summary>
    /// Data.Repository for IndicatorCommand
    /// Do not access this class directly; use Autofac instead.
    /// </summary>
    [InstancePerDependency]
    public class IndicatorCommandRepository : RepositoryBase<NorviViaDbContext, IndicatorCommand>, IIndicatorCommandRepository
    {
        /// <inheritdoc/>
        public IndicatorCommandRepository(IDatabaseFactory<NorviViaDbContext> databaseFactory, AccessMode accessMode)
            : base(databaseFactory, accessMode)
        {

        }

        /// <inheritdoc/>
        public IQueryable<IndicatorCommand> GetCommands(string indicatorId)
        {
            // The result is not run yet; it runs only when the caller enumerates it.
            return Query(f => f.IndicatorId == indicatorId);
        }

        /// <inheritdoc/>
        public IQueryable<IndicatorCommand> GetCommands(string indicatorId, IndicatorCommandStatus status)
        {
            return Query(f => f.IndicatorId == indicatorId && f.Status == status);
        }

        /// <inheritdoc/>
        public bool AnyNew(string indicatorId)
        {
            // Any() runs the query at once and only checks whether a match exists, so no rows come
            // back to the caller.
            return Query(cmd => cmd.IndicatorId == indicatorId && cmd.Status == IndicatorCommandStatus.New).Any();
        }

        /// <inheritdoc/>
        public bool AnyProcessing(string indicatorId)
        {
            // A command that has been picked up but not finished (Pending or Processing) makes
            // this true; New commands do not count.
            return Query(cmd => cmd.IndicatorId == indicatorId && (cmd.Status == IndicatorCommandStatus.Pending || cmd.Status == IndicatorCommandStatus.Processing)).Any();
        }
    }
}
