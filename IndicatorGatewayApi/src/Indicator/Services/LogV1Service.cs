/*
 * Accepts device log uploads and forwards them to the log client. Post parses each CSV line into a
 * typed entry, drops blank or malformed lines, and sends the entries with the upload's file id and
 * position. PostDebug forwards the raw bytes unchanged.
 */
using DorriNo.Common.Autofac;
using log4net;
using RalvoRix.Client;
using RalvoRix.Dto;
using NorviVia.Dto.Indicator;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IndicatorGatewayApi.Indicator.Services
{
    [InstancePerRequest]
    public class LogV1Service : ILogV1Service
    {
        private readonly ILogApi logApi;
        private readonly ILog log;

        public LogV1Service(ILogApi logApi, ILog log)
        {
            this.logApi = logApi;
            this.log = log;
        }

        public async Task Post(string indicatorId, NewLogV1Dto newLogV1)
        {
            var logEntryDtos = CsvToDtoList(newLogV1.Log);
            var newLog = new NewLogDto()
            {
                FileId = newLogV1.FileId,
                Position = newLogV1.Position,
                Log = logEntryDtos
            };
            await logApi.Post(indicatorId, newLog);
        }

        public async Task PostDebug(string indicatorId, string logId, byte[] bytes)
        {
            log.Info($"Posting debug logs for {indicatorId}");
            await logApi.PostDebug(indicatorId, logId, bytes);
        }

        private List<LogEntryDto> CsvToDtoList(List<string> values)
        {
            var logEntries = new List<LogEntryDto>();

            // A null input yields null, not an empty list, so NewLogDto.Log is null in that case.
            if (values == null)
            {
                return null;
            }

            var index = 0;
            foreach (var csv in values)
            {
                var trimmed = csv.Replace("\t", "");
                trimmed = trimmed.Replace("\n", "");

                if (trimmed.Contains("\0"))
                {
                    log.Warn("NULL characters in log file. Removing.");
                    trimmed = trimmed.Replace("\0", "");
                }
                trimmed = trimmed.Trim();

                if (trimmed.Length == 0)
                {
                    continue;
                }

                // The limit of 4 keeps any further semicolons inside the message: "a;b;c;d;e"
                // splits into "a", "b", "c" and "d;e".
                var csvVals = trimmed.Split(new[] { ";" }, 4, StringSplitOptions.None);

                // A line with fewer than four fields is skipped with a warning rather than failing
                // the whole upload.
                if (csvVals.Length != 4)
                {
                    this.log.Warn("Ignoring invalid log entry: " + trimmed);
                    continue;
                }

                // The date and time fields are joined with "T" for parsing. An unparsable value
                // falls back to the current UTC time, so the entry is still kept.
                if (!DateTime.TryParse(csvVals[0] + "T" + csvVals[1], out var time))
                {
                    this.log.Warn($"Log entry {index} could not be converted to a DateTime, Log timestamp: {csvVals[0]} {csvVals[1]}");
                    time = DateTime.UtcNow;
                }

                var logEntry = new LogEntryDto
                {
                    Timestamp = time,
                    UserId = csvVals[2],
                    Message = csvVals[3]
                };
                // index counts only accepted entries, so the index in the warning above is a
                // position among accepted lines, not the raw line number.
                index++;
                logEntries.Add(logEntry);
            }
            return logEntries;
        }
    }
}
