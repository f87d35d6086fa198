using System.Collections.Generic;
using RalvoRix.Db.Data;

namespace RalvoRix.Services
{
    public interface ILogService
    {
        IList<LogEntry> GetLogEntries(string indicatorId);
        /// <summary>
        /// Add new log entry from Indicator, appends to file or creates new file.
        /// </summary>
        void AddLog(string indicatorId, IList<LogEntry> log, string fileId, int position, string userName);

        /// <summary>
        /// Converts any indicator command to a log command.
        /// </summary>
        IndicatorCommand ToLogCommand(IndicatorCommand command);
    }
}
