/*
 * Serves a GET endpoint that imports new logon events from the local Security event log into the
 * database and returns every stored entry, newest first. It takes a cutoff time from the stored
 * rows and collects names from UsersRepository. It keeps entries with the two logon ids whose
 * account is one of those users and that are newer than the cutoff, drops entries sharing an event
 * time, saves them, then reloads and sorts the whole table. All work runs synchronously; the
 * returned Task is already complete.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using WindowsAuthorizationService.Repositories;
using WindowsLogService.Db;
using WindowsLogService.Db.Data;
using WindowsLogService.Dto;
using MoreLinq;

namespace WindowsLogService.Controllers
{
    [RoutePrefix("api/winlogs")]
    public class WindowsLogController : ApiController
    {
        /// <summary>
        /// // GET /api/windowsLog
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("list")]
        public Task<WindowsLogEntryListDto> Get()
        {
            var context = new WindowsLogServiceDbContext();
            var usersRepository = new UsersRepository();
            var myLog = new EventLog("Security");
            long[] eventIds = { 4624, 4625 };
            var users = new List<string>();

            // The cutoff is the event time of the last row returned, not a maximum over all rows;
            // an empty table gives DateTime.MinValue, so every matching entry qualifies.
            var lastlog = context.WindowsLogs.ToList().LastOrDefault();
            var lastLoginTime = lastlog != null ? lastlog.EventTime : DateTime.MinValue;

            var logEntries = new List<WindowsLog>();

            foreach (var user in usersRepository.GetDorriNoUsers())
            {
                users.Add(user.Name);
            }

            // Event id: 4625 --> Fail to login
            // Event id: 4624 --> Successfully login
            foreach (EventLogEntry logEntry in myLog.Entries)
            {
                if (logEntry != null && eventIds.Contains(logEntry.InstanceId))
                {
                    // Index 5 of ReplacementStrings is read as the account name; List.Contains
                    // uses default string equality, so the match is case-sensitive.
                    if (users.Contains(logEntry.ReplacementStrings[5]))  // [5]: UserName
                    {
                        // Strictly greater, so an entry exactly at the cutoff time is not imported
                        // again.
                        if (logEntry.TimeGenerated > lastLoginTime)
                        {
                            var logs = new WindowsLog
                            {
                                AccountName = logEntry.ReplacementStrings[5], // Replacement strings is an array that contains different strings that represent the body of the event message.
                                EventType = logEntry.Message.Contains("failed to log on") ? "Failed login" : "Successful Login",
                                EventTime = logEntry.TimeGenerated,
                                DomainName = logEntry.MachineName,
                            };

                            logEntries.Add(AutoMapper.Mapper.Map<WindowsLog>(logs));
                        }
                    }
                }
            }

            // Remove all duplicates from query
            logEntries = logEntries.DistinctBy(x => x.EventTime).ToList();

            // Stored rows are not checked here, so across calls only the time cutoff keeps entries
            // from being saved twice.
            context.WindowsLogs.AddRange(logEntries);
            context.SaveChanges();

            // Get all logs from db
            var windowsLogs = context.WindowsLogs.ToList();
            // Negating the comparison sorts by EventTime descending; List.Sort is not stable, so
            // entries with equal times may come in any order.
            windowsLogs.Sort((a, b) => -DateTime.Compare(a.EventTime, b.EventTime));

            var result = new WindowsLogEntryListDto
            {
                WindowsLogEntries = AutoMapper.Mapper.Map<List<WindowsLogEntryDto>>(windowsLogs)
            };

            return Task.FromResult(result);
        }
    }
}
