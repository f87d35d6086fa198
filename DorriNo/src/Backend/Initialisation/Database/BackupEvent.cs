/*
 * Turns single lines of a backup log into typed events. A line is a 19-character timestamp, one
 * separator character and a message. The message is matched first against the file-copy templates
 * that DatabaseInitialiser writes through LogWithTimeStamp, and then against a "Word: job"
 * pattern. Parse returns null for blank lines, lines starting with '#', lines shorter than 20
 * characters, bad timestamps and unrecognised messages.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DorriNo.StandaloneApp.Backend.Initialisation.Database
{
    /// <summary>
    /// Log entries written when backups get performed.
    /// </summary>
    internal class BackupEvent
    {
        /// <summary>
        /// Constructor for job events; FileName and Destination stay null.
        /// </summary>
        public BackupEvent(DateTime dateTime, Events @event, string job)
        {
            Time = dateTime;
            Event = @event;
            Job = job;
        }

        /// <summary>
        /// Constructor for file-copy events; Job stays null, and either fileName or destination may
        /// be null depending on the event.
        /// </summary>
        public BackupEvent(DateTime dateTime, Events @event, string fileName, string destination)
        {
            Time = dateTime;
            Event = @event;
            FileName = fileName;
            Destination = destination;
        }

        /// <summary>
        /// The first five values come from ParseFileCopyInfo and the last five from ParseJob.
        /// </summary>
        internal enum Events
        {
            FileDoesNotExist,
            DestinationAlreadyExists,
            SuccessfullyCopied,
            FailedToCopy,
            DoneCopy,
            BeforeJob,
            AfterJob,
            FailedJob,
            SucceededJob,
            NothingToDo
        }

        public Events Event { get; }
        public string Job { get; }
        public string FileName { get; }
        public string Destination { get; }
        public DateTime Time { get; }

        internal static BackupEvent Parse(string line)
        {
            if (string.IsNullOrWhiteSpace(line))
            {
                return null;
            }

            line = line.Trim();

            if (line.StartsWith("#"))
            {
                return null;
            }

            // At least 19 timestamp characters plus one separator are needed, so the substring
            // calls below cannot run past the end.
            if (line.Length < 20)
            {
                return null;
            }

            var isoDateString = line.Substring(0, 19);

            // Index 19 is skipped, because LogWithTimeStamp writes a single space there between
            // the timestamp and the message.
            line = line.Substring(20).Trim();

            DateTime dateTime;
            // Dots in the timestamp are turned into colons before the invariant parse, so a time
            // written as HH.mm.ss is accepted as well as HH:mm:ss.
            if (!DateTime.TryParseExact(isoDateString.Replace(".", ":"), "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime) && !DateTime.TryParseExact(isoDateString, "yyyy-MM-ddTHH:mm:ss", CultureInfo.CurrentCulture, DateTimeStyles.None, out dateTime))
            {
                return null;
            }

            dateTime = DateTime.ParseExact(isoDateString.Replace(".", ":"), "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

            // File-copy templates are tried first, and the job pattern is tried only when none of
            // them matches.
            if (ParseFileCopyInfo(line, out var @event, out var fileName, out var destination))
            {
                if (@event != null)
                {
                    return new BackupEvent(dateTime, @event.Value, fileName, destination);
                }
            }
            else if (ParseJob(line, out @event, out var job))
            {
                if (@event != null)
                {
                    return new BackupEvent(dateTime, @event.Value, job);
                }
            }

            return null;
        }

        private static bool ParseFileCopyInfo(string line, out Events? @event, out string fileName, out string destination)
        {
            // Each template gets capture groups in place of its placeholders; for example "{0}
            // does not exist" becomes "(.+?) does not exist". The patterns are not anchored and
            // are tried in a fixed order, so the first one that matches anywhere in the line wins.
            var match = Regex.Match(line, string.Format(DatabaseInitialiser.XxxDoesNotExist, "(.+?)"));
            if (match.Success)
            {
                fileName = match.Result("$1");
                destination = null;
                @event = Events.FileDoesNotExist;
                return true;
            }
            match = Regex.Match(line, string.Format(DatabaseInitialiser.XxxAlreadyExists, "(.+?)"));
            if (match.Success)
            {
                fileName = null;
                destination = match.Result("$1");
                @event = Events.DestinationAlreadyExists;
                return true;
            }
            // The first group is lazy and the second greedy, so "a successfully copied to b" gives
            // a for $1 and b for $2, and the split falls at the first " successfully copied to ".
            match = Regex.Match(line, string.Format(DatabaseInitialiser.XxxSuccessfullyCopiedToYyy, "(.+?)", "(.+)"));
            if (match.Success)
            {
                fileName = match.Result("$1");
                destination = match.Result("$2");
                @event = Events.SuccessfullyCopied;
                return true;
            }
            match = Regex.Match(line, string.Format(DatabaseInitialiser.FailedToCopyXxxtoYyy, "(.+?)", "(.+)"));
            if (match.Success)
            {
                fileName = match.Result("$1");
                destination = match.Result("$2");
                @event = Events.FailedToCopy;
                return true;
            }
            // Done is compared exactly against the whole trimmed message, not as a pattern.
            if (line == DatabaseInitialiser.Done)
            {
                fileName = null;
                destination = null;
                @event = Events.DoneCopy;
                return true;
            }
            fileName = null;
            destination = null;
            @event = null;
            return false;
        }

        private static bool ParseJob(string line, out Events? @event, out string job)
        {
            // Captures a run of letters, digits and spaces, then a colon, one whitespace character
            // and an alphanumeric job name; for example "Nothing to do: Nightly" gives "Nothing to
            // do" and "Nightly". A job name stops at its first character that is not a letter or
            // digit.
            var match = Regex.Match(line, @"([a-zA-Z0-9\s]+?):\s([a-zA-Z0-9]+)");
            if (!match.Success)
            {
                job = null;
                @event = null;
                return false;
            }

            var eventTypeAsString = match.Result("$1");

            job = match.Result("$2");

            // The comparison is exact and case-sensitive; any other prefix makes ParseJob return
            // false, and Parse then returns null.
            switch (eventTypeAsString)
            {
                case "Before":
                    @event = Events.BeforeJob;
                    break;
                case "After":
                    @event = Events.AfterJob;
                    break;
                case "Failed":
                    @event = Events.FailedJob;
                    break;
                case "Succeeded":
                    @event = Events.SucceededJob;
                    break;
                case "Nothing to do":
                    @event = Events.NothingToDo;
                    break;
                default:
                    @event = null;
                    return false;
            }

            return true;
        }
    }
}
