/*
 * Stores indicator log entries and keeps one log position record per indicator, holding a file id
 * and a position. AddLog updates that record first and then appends the entries, numbering them to
 * continue after the indicator's highest index. ToLogCommand lets the command service turn a
 * LogFromDevice command into a LogCommand carrying the stored file id and position.
 */
using System;
using System.Collections.Generic;
using RalvoRix.Db.Data;
using RalvoRix.Db.Repositories;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using System.Linq;
using AutoMapper;

namespace RalvoRix.Services.Private
{
    [InstancePerRequest]
    public class LogService : ILogService
    {
        private readonly Func<AccessMode, ILogEntryRepository> logEntryRepositoryProvider;
        private readonly Func<AccessMode, ILogPositionRepository> logPositionRepositoryProvider;

        public LogService(
            Func<AccessMode, ILogEntryRepository> logEntryRepositoryProvider,
            Func<AccessMode, ILogPositionRepository> logPositionRepositoryProvider
        )
        {
            this.logEntryRepositoryProvider = logEntryRepositoryProvider;
            this.logPositionRepositoryProvider = logPositionRepositoryProvider;
        }

        /// <summary>
        /// Entries come back in Index order, which is the order in which AddLogEntries appended
        /// them.
        /// </summary>
        public IList<LogEntry> GetLogEntries(string indicatorId)
        {
            return logEntryRepositoryProvider(AccessMode.ReadOnly).GetByIndicatorId(indicatorId)
                .OrderBy(entry => entry.Index)
                .ToList();
        }

        public void AddLog(string indicatorId, IList<LogEntry> log, string fileId, int position, string userName)
        {
            UpdateLogPosition(indicatorId, fileId, position, userName);

            AddLogEntries(indicatorId, log, fileId, userName);
        }

        public IndicatorCommand ToLogCommand(IndicatorCommand command)
        {
            var logPosition = logPositionRepositoryProvider(AccessMode.ReadOnly).GetById(command.IndicatorId);

            // AutoMapper's static Mapper copies the command into a LogCommand. When the indicator
            // has no position record, FileId and Position keep whatever values the mapping gave
            // them.
            var logCommand = Mapper.Map<IndicatorCommand, LogCommand>(command);
            if (logPosition != null)
            {
                logCommand.FileId = logPosition.FileId;
                logCommand.Position = logPosition.Position;
            }
            return logCommand;
        }
        
        private void AddLogEntries(string indicatorId, IList<LogEntry> log, string fileId, string userName)
        {
            var logEntryRepository = logEntryRepositoryProvider(AccessMode.ReadWrite);
            // Numbering continues from the highest existing Index, or from 0 when the indicator
            // has none; with a maximum of 5, two new entries get 6 and 7. Only Message, Timestamp
            // and UserId are taken from the incoming entries; the indicator id and file id come
            // from the arguments.
            var index = logEntryRepository.GetByIndicatorId(indicatorId).Select(entry => entry.Index).DefaultIfEmpty(0).Max();
            foreach (var entry in log)
            {
                logEntryRepository.Add(new LogEntry
                {
                    IndicatorId = indicatorId,
                    Index = ++index,
                    Message = entry.Message,
                    Timestamp = entry.Timestamp,
                    UserId = entry.UserId,
                    FileId = fileId,
                }, userName);
            }
        }

        private void UpdateLogPosition(string indicatorId, string fileId, int position, string userName)
        {
            var logPositionRepository = logPositionRepositoryProvider(AccessMode.ReadWrite);
            // Position records are looked up by indicator id: a missing record is created, and an
            // existing one is updated.
            var logPosition = logPositionRepository.GetById(indicatorId);
            if (logPosition == null)
            {
                logPosition = new LogPosition {IndicatorId = indicatorId};
                logPositionRepository.Add(logPosition, userName);
            }
            else
            {
                logPositionRepository.Update(logPosition, userName);
            }
            logPosition.FileId = fileId;
            logPosition.Position = position;
        }
    }
}
