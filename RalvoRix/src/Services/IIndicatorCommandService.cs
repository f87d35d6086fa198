/*
 * Contract for creating, querying, updating and aborting the commands held for an indicator. The
 * queries filter by indicator id plus status, command type, creation date, or both type and
 * status, and each query also takes an AccessMode. Calls that write take the acting user's name.
 */
using System.Collections.Generic;
using System.Linq;
using AuditLogService.Db.Data;
using DorriNo.Common.Db;
using RalvoRix.Db.Data;

namespace RalvoRix.Services
{
    public interface IIndicatorCommandService
    {
        /// <summary>
        /// idList is optional and defaults to null; every created command is given its type,
        /// indicator, system flag and user name.
        /// </summary>
        void CreateCommand(IndicatorCommandType commandType, string indicatorId, bool isSystemCommand, string userName, IList<string> idList = null);
        /// <summary>
        /// Only this overload returns IQueryable, so LINQ operators that a caller adds are composed
        /// into the query instead of running over materialised results.
        /// </summary>
        IQueryable<IndicatorCommand> GetCommands(string indicatorId, AccessMode accessMode);
        IEnumerable<IndicatorCommand> GetCommands(string indicatorId, IndicatorCommandStatus status, AccessMode accessMode);
        IEnumerable<IndicatorCommand> GetCommands(string indicatorId, IndicatorCommandType commandType, System.DateTime createdAfterDate, AccessMode accessMode);
        IEnumerable<IndicatorCommand> GetCommands(string indicatorId, IndicatorCommandType commandType, IndicatorCommandStatus status, AccessMode accessMode);
        /// <summary>
        /// Both status and access mode are optional: status defaults to null and access mode to
        /// ReadOnly.
        /// </summary>
        IndicatorCommand GetLatestCreatedCommand(string indicatorId, IndicatorCommandType commandType, IndicatorCommandStatus? status = null, AccessMode accessMode = AccessMode.ReadOnly);
        IndicatorCommand GetCommand(string id, AccessMode accessMode);
        /// <summary>
        /// Gets the Typed command, e.g. IndicatorStopAnalysisCommand
        /// </summary>
        /// <param name="id">Command Id.</param>
        /// <param name="accessMode">Access Mode</param>
        /// <returns>The Indicator command.</returns>
        IndicatorCommand GetTypedCommand(string id, AccessMode accessMode);
        void UpdateCommand(IndicatorCommand indicatorCommand, string userName);
        void AddCommand(IndicatorCommand indicatorCommand, string userName);
        /// <summary>
        /// Abort the currently Processing and New commands.
        /// </summary>
        void AbortActiveCommands(string indicatorId, string userName);
        /// <summary>
        /// Returns the same SyncStatus type that IConfigurationService.UpdateSyncStatus accepts.
        /// </summary>
        SyncStatus GetCommandSyncStatus(string indicatorId);
    }
}
