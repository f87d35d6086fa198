/*
 * Manages indicator commands: it creates them, queries them by indicator, type, status or date,
 * records status changes and reports an indicator's sync state. Every write made through
 * CreateCommand or UpdateCommand ends in UpdatedCommand. That step adds an audit entity when an
 * audit entry is active. It then pushes the command's status to the library service for
 * LibraryToDevice commands, or to the configuration service for ConfigToDevice commands. Reads
 * that return typed results pass each command through ToTypedCommand, so LogFromDevice commands
 * come back as log commands filled in by the log service. AddCommand and AbortActiveCommands write
 * to the repository directly and skip UpdatedCommand.
 */
using RalvoRix.Db.Data;
using RalvoRix.Db.Repositories;
using ConfigurationService.Client;
using ConfigurationService.Dto;
using DorriNo.Common;
using DorriNo.Common.Autofac;
using DorriNo.Common.Audit;
using DorriNo.Common.Db;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using AuditLogService.Extensions;

namespace RalvoRix.Services.Private
{
    [InstancePerRequest]
    public class IndicatorCommandService : IIndicatorCommandService
    {
        /// <summary>
        /// Returns a repository for the requested access mode, and each method asks for one afresh:
        /// ReadWrite for changes, and usually the caller's mode for reads.
        /// </summary>
        private readonly Func<AccessMode, IIndicatorCommandRepository> repositoryProvider;
        private readonly ILogService logService;
        private readonly IIndicatorLibraryService indicatorLibraryService;
        private readonly IConfigurationService configurationService;
        private readonly ILog log;
        private readonly IAuditContext auditContext;

        public IndicatorCommandService(Func<AccessMode, IIndicatorCommandRepository> repositoryProvider,
            ILogService logService,
            IIndicatorLibraryService indicatorLibraryService,
            IConfigurationService configurationService,
            ILog log,
            IAuditContext auditContext
        )
        {
            this.repositoryProvider = repositoryProvider;
            this.logService = logService;
            this.indicatorLibraryService = indicatorLibraryService;
            this.configurationService = configurationService;
            this.log = log;
            this.auditContext = auditContext;
        }

        /// <summary>
        /// Replaces any still-New command with the same type and id set for the indicator. The
        /// aborts run first and write Failed state for library or configuration commands. Adding
        /// the new command then writes New or Pending, so the last state written follows the new
        /// command.
        /// </summary>
        public void CreateCommand(IndicatorCommandType commandType, string indicatorId, bool isSystemCommand, string userName, IList<string> idList)
        {
            // Only New commands of this indicator are candidates; commands already Processing are
            // left alone.
            var existingCommands = repositoryProvider(AccessMode.ReadWrite).GetCommands(indicatorId, IndicatorCommandStatus.New)
                .ToList()
                .Where(f =>
                {
                    // The ids are compared in memory after ToList, regardless of order, with a
                    // null list counting as empty. So ["b","a"] matches ["a","b"] and null matches
                    // [], but ["a","a"] does not match ["a"], because duplicates are counted.
                    if (f.Type == commandType)
                        return (f.IdList?.OrderBy(s => s) ?? Enumerable.Empty<string>()).SequenceEqual(idList?.OrderBy(s => s) ?? Enumerable.Empty<string>());

                    return false;
                })
                .ToList();

            if (existingCommands.Any())
            {
                // Each abort goes through UpdateCommand, so it is audited and pushes Failed state
                // to the library or configuration service like any other status change.
                foreach (var existingCommand in existingCommands)
                {
                    existingCommand.Status = IndicatorCommandStatus.Aborted;
                    existingCommand.DebugInfo = $"New {commandType} command issued. Aborting previously issued command";

                    UpdateCommand(existingCommand, userName);
                }
            }

            // Each command starts as New, with empty debug info and a newly generated key.
            var indicatorCommand = new IndicatorCommand
            {
                Id = KeyGenerator.GenerateKey(),
                IndicatorId = indicatorId,
                Type = commandType,
                Status = IndicatorCommandStatus.New,
                DebugInfo = string.Empty,
                IdList = new PersistableStringCollection(idList),
                IsSystemCommand = isSystemCommand
            };

            repositoryProvider(AccessMode.ReadWrite).Add(indicatorCommand, userName);

            // Audits the new command and sets library state New or sync status Pending, according
            // to its type.
            UpdatedCommand(indicatorCommand, userName);

            // Links the audit entry to the indicator as a device and to the acting user; this is
            // skipped when no audit entry is active.
            if (auditContext.Entry != null)
            {
                auditContext.Entry.AddEntity(AuditLogService.Db.Data.Entity.Types.Device, indicatorId);
                auditContext.Entry.AddEntity(AuditLogService.Db.Data.Entity.Types.User, userName);
            }
        }

        /// <summary>
        /// Returns an unexecuted query over all of the indicator's commands. The commands are not
        /// typed, so callers can add further filters.
        /// </summary>
        public IQueryable<IndicatorCommand> GetCommands(string indicatorId, AccessMode accessMode)
        {
            return repositoryProvider(accessMode).GetCommands(indicatorId);
        }

        public IEnumerable<IndicatorCommand> GetCommands(string indicatorId, IndicatorCommandStatus status, AccessMode accessMode)
        {
            // ToList runs the query before conversion, so ToTypedCommand, which reads the log
            // position repository, runs in memory on each result.
            return repositoryProvider(accessMode).GetCommands(indicatorId, status).ToList().Select(ToTypedCommand);
        }

        private IndicatorCommand ToTypedCommand(IndicatorCommand command)
        {
            return command.Type == IndicatorCommandType.LogFromDevice ? logService.ToLogCommand(command) : command;
        }

        public IEnumerable<IndicatorCommand> GetCommands(string indicatorId, IndicatorCommandType commandType, DateTime createdAfterDate, AccessMode accessMode)
        {
            return repositoryProvider(accessMode).Query(f => f.IndicatorId == indicatorId && f.Type == commandType && f.CreatedDate > createdAfterDate)
                .ToList()
                .Select(ToTypedCommand);
        }

        /// <summary>
        /// Returns the most recently created command of this type, optionally limited to one
        /// status, or null when none match. Take(1) keeps the limit inside the query, so only one
        /// row is loaded and converted.
        /// </summary>
        public IndicatorCommand GetLatestCreatedCommand(string indicatorId, IndicatorCommandType commandType, IndicatorCommandStatus? status, AccessMode accessMode)
        {
            IQueryable<IndicatorCommand> query = repositoryProvider(accessMode).Query(f => f.IndicatorId == indicatorId && f.Type == commandType)
                .OrderByDescending(c => c.CreatedDate);
            if (status.HasValue)
            {
                query = query.Where(c => c.Status == status);
            }
            return query.Take(1).ToList().Select(ToTypedCommand).FirstOrDefault();
        }

        public IEnumerable<IndicatorCommand> GetCommands(string indicatorId, IndicatorCommandType commandType, IndicatorCommandStatus status, AccessMode accessMode)
        {
            return repositoryProvider(accessMode)
                .Query(f => f.IndicatorId == indicatorId && f.Type == commandType && f.Status == status)
                .ToList()
                .Select(ToTypedCommand);
        }

        /// <summary>
        /// Returns the stored entity as is; GetTypedCommand is the variant that converts
        /// LogFromDevice commands.
        /// </summary>
        public IndicatorCommand GetCommand(string id, AccessMode accessMode)
        {
            return repositoryProvider(accessMode).GetById(id);
        }

        public IndicatorCommand GetTypedCommand(string id, AccessMode accessMode)
        {
            var indicatorCommand = repositoryProvider(accessMode).GetById(id);
            // The null check is needed because ToTypedCommand reads the command's Type.
            return indicatorCommand == null ? null : ToTypedCommand(indicatorCommand);
        }

        /// <summary>
        /// The common path for status changes: it persists the command, then audits it and
        /// propagates its state through UpdatedCommand.
        /// </summary>
        public void UpdateCommand(IndicatorCommand indicatorCommand, string userName)
        {
            repositoryProvider(AccessMode.ReadWrite).Update(indicatorCommand, userName);

            UpdatedCommand(indicatorCommand, userName);
        }

        /// <summary>
        /// The status name is recorded as the audit state. Command types other than LibraryToDevice
        /// and ConfigToDevice are only audited.
        /// </summary>
        private void UpdatedCommand(IndicatorCommand indicatorCommand, string userName)
        {
            if(auditContext.Entry != null){
                auditContext.Entry.AddEntity(AuditLogService.Db.Data.Entity.Types.IndicatorCommand, indicatorCommand.Id, state: indicatorCommand.Status.ToString(), obj: indicatorCommand);
            }
			
			if(indicatorCommand.Type == IndicatorCommandType.LibraryToDevice)
				UpdateLibraryToDeviceCommand(indicatorCommand, userName);
			else if(indicatorCommand.Type == IndicatorCommandType.ConfigToDevice)
				UpdateConfigToDeviceCommand(indicatorCommand, userName);
        }


        /// <summary>
        /// Processing takes precedence: an indicator with one Processing and one New command
        /// reports Processing. It reports Synced only when it has neither.
        /// </summary>
        public SyncStatus GetCommandSyncStatus(string indicatorId)
        {
            var hasUnprocessedCommands = repositoryProvider(AccessMode.ReadOnly).AnyNew(indicatorId);
            var isProcessingCommand = repositoryProvider(AccessMode.ReadOnly).AnyProcessing(indicatorId);

            if (isProcessingCommand)
                return SyncStatus.Processing;

            return hasUnprocessedCommands
                ? SyncStatus.Pending
                : SyncStatus.Synced;
        }

        /// <summary>
        /// Maps the command status to a sync status and stores it against the indicator in the
        /// configuration service; for example, Done gives Synced.
        /// </summary>
        private void UpdateConfigToDeviceCommand(IndicatorCommand indicatorCommand, string userName)
        {
            var syncStatus = ToSyncStatus(indicatorCommand);
            configurationService.UpdateSyncStatus(indicatorCommand.IndicatorId, syncStatus, userName);
        }

        /// <summary>
        /// Each IdList entry names a library version, so "lib1/3" gives library "lib1" and version
        /// 3, and every entry gets the same state from the command's status. An ArgumentException,
        /// including the ArgumentOutOfRangeException thrown for an unmapped status, ends the loop
        /// and is not passed to the caller. Entries updated before it keep their new state.
        /// </summary>
        private void UpdateLibraryToDeviceCommand(IndicatorCommand indicatorCommand, string userName)
        {
            try
            {
                foreach (string idFact in indicatorCommand.IdList)
                {
                    var idFactParts = idFact.Split('/'); //libraryId / versionId
                    var libraryId = idFactParts[0];
                    var versionId = int.Parse(idFactParts[1]);
                    var state = ToIndicatorLibraryState(indicatorCommand);
                    indicatorLibraryService.UpdateState(indicatorCommand.IndicatorId, libraryId, versionId, state);
                }
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        /// FinishedWithErrors maps to Pending, as Processing does. Error, Aborted and Waiting all
        /// map to Failed, and any other status throws.
        /// </summary>
        private static IndicatorLibraryState ToIndicatorLibraryState(IndicatorCommand indicatorCommand)
        {
            switch (indicatorCommand.Status)
            {
                case IndicatorCommandStatus.New:
                    return IndicatorLibraryState.New;
                case IndicatorCommandStatus.Processing:
                    return IndicatorLibraryState.Pending;
                case IndicatorCommandStatus.Error:
                case IndicatorCommandStatus.Aborted:
                    return IndicatorLibraryState.Failed;
                case IndicatorCommandStatus.FinishedWithErrors:
                    return IndicatorLibraryState.Pending;
                case IndicatorCommandStatus.Done:
                    return IndicatorLibraryState.Active;
                case IndicatorCommandStatus.Waiting:
                    return IndicatorLibraryState.Failed;//Waiting is not applicable for library sync command
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// New, Processing and FinishedWithErrors count as still syncing; Error, Aborted and
        /// Waiting count as Failed; only Done counts as Synced.
        /// </summary>
        private static SyncStatus ToSyncStatus(IndicatorCommand indicatorCommand)
        {
            switch (indicatorCommand.Status)
            {
                case IndicatorCommandStatus.New:
                case IndicatorCommandStatus.Processing:
                case IndicatorCommandStatus.FinishedWithErrors:
                    return SyncStatus.Pending;
                case IndicatorCommandStatus.Error:
                case IndicatorCommandStatus.Aborted:
                case IndicatorCommandStatus.Waiting:
                    return SyncStatus.Failed;
                case IndicatorCommandStatus.Done:
                    return SyncStatus.Synced;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Stores the command without aborting matching New commands, without auditing, and without
        /// updating library or configuration state.
        /// </summary>
        public void AddCommand(IndicatorCommand indicatorCommand, string userName)
        {
            repositoryProvider(AccessMode.ReadWrite).Add(indicatorCommand, userName);
        }

        /// <summary>
        /// Aborts the indicator's commands in Processing or FinishedWithErrors, the two statuses
        /// treated here as in progress.
        /// </summary>
        public void AbortActiveCommands(string indicatorId, string userName)
        {
            var repo = repositoryProvider(AccessMode.ReadWrite);
            var commandsToAbort = repo
                .GetCommands(indicatorId)
                .Where(c => c.Status == IndicatorCommandStatus.Processing || c.Status == IndicatorCommandStatus.FinishedWithErrors)
                .ToList();

            if (commandsToAbort.Any())
            {
                log.Info($"{commandsToAbort.Count} commands aborted on {indicatorId}");

                foreach (var activeCommand in commandsToAbort)
                {
                    activeCommand.Status = IndicatorCommandStatus.Aborted;
                    activeCommand.DebugInfo = "No response was received from the device.";
                    // Saves through the repository directly, so unlike UpdateCommand it adds no
                    // audit entity and does not change library or configuration state.
                    repo.Update(activeCommand, userName);
                }
            }
        }
    }
}
