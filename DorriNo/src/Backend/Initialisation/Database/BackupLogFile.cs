/*
 * Keeps an append-only, timestamped log of backup jobs in a file under the user profile and uses
 * it to decide whether each job should still run. The constructor opens the file exclusively,
 * loads existing lines and drops already finished jobs from the caller's outstanding set. New
 * lines are buffered by LogWithTimeStamp and only reach the file on Flush or Dispose. ShouldDoJob
 * and CountAttempts read both the written and the buffered lines under one lock. RunJob brackets
 * work with Before, Succeeded or Failed, and After entries.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using System.Linq;

namespace DorriNo.StandaloneApp.Backend.Initialisation.Database
{
    internal class BackupLogFile : IDisposable
    {
        private readonly object _locker = new object();
        private readonly IFileSystem _fileSystem;
        private readonly ISettings _settings;
        /// <summary>
        /// Shared with the caller and changed in place: jobs are removed from it as the log shows
        /// them finished or given up.
        /// </summary>
        private readonly ISet<string> _outstandingJobs;
        private readonly Stream _stream;
        private readonly StreamReader _streamReader;
        /// <summary>
        /// Lines already in the file, whether loaded at open or flushed since.
        /// </summary>
        private readonly IList<string> _contents;
        /// <summary>
        /// Lines logged but not yet written; set to null on Dispose, which turns later logging and
        /// flushing into no-ops.
        /// </summary>
        private IList<string> _buffer;
        private readonly StreamWriter _streamWriter;
        public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";
        public const string Before = "Before";
        public const string After = "After";
        public const string Failed = "Failed";
        public const string Succeeded = "Succeeded";
        public const string NothingToDo = "Nothing to do";
        public const string BeforeJob = "Before: {0}";
        public const string AfterJob = "After: {0}";
        public const string FailedJob = "Failed: {0}";
        public const string SucceededJob = "Succeeded: {0}";
        public const string NothingToDoJob = "Nothing to do: {0}";
        /// <summary>
        /// With 3, a job is given up after 3 Failed entries or 6 Before entries.
        /// </summary>
        private const int MaxAttempts = 3;
        
        public const string ProcessDatabaseBackup = "ProcessDatabaseBackup";
        public const string TryImportBackedUpMeasurementRawData = "TryImportBackedUpMeasurementRawData";

        public BackupLogFile(IFileSystem fileSystem, ISettings settings, string version, ISet<string> outstandingJobs)
        {
            _fileSystem = fileSystem;
            _settings = settings;
            _outstandingJobs = outstandingJobs;
            Version = version;
            var path = BackupLogFileAbsolutePath;
            var fileExists = fileSystem.File.Exists(path);

            // FileShare.None holds the file exclusively for this object's lifetime. A new file is
            // opened write-only, so no reader is created for it. The backup directory is not
            // created here.
            _stream = _fileSystem.FileStream.Create(path, fileExists ? FileMode.Open : FileMode.Create, fileExists ? FileAccess.ReadWrite : FileAccess.Write, FileShare.None);
            _contents = new List<string>();
            _buffer = new List<string>();

            if (fileExists)
            {
                _streamReader = new StreamReader(_stream);
                string line;
                while ((line = _streamReader.ReadLine()) != null)
                {
                    // Lines that don't parse are still kept in _contents, so they are rewritten
                    // nowhere but stay counted as content.
                    var backupEvent = BackupEvent.Parse(line);
                    if (backupEvent != null)
                    {
                        if (backupEvent.Event == BackupEvent.Events.SucceededJob || backupEvent.Event == BackupEvent.Events.NothingToDo)
                        {
                            // Only Succeeded and Nothing-to-do entries finish a job at load time;
                            // Failed or Before entries leave it outstanding.
                            outstandingJobs.Remove(backupEvent.Job);
                        }
                    }
                    _contents.Add(line);
                }
            }
            // Reading left the position at the end of the stream, so the writer appends after the
            // existing lines.
            _streamWriter = new StreamWriter(_stream);
        }

        public void Flush()
        {
            lock (_locker)
            {
                // A null buffer means the object was disposed.
                if (_buffer == null)
                {
                    return;
                }

                foreach (var line in _buffer)
                {
                    _contents.Add(line);
                    _streamWriter.WriteLine(line);
                }
                _buffer.Clear();
                _streamWriter.Flush();
            }
        }

        public void LogWithTimeStamp(string text, bool flush = false)
        {
            // Uses local time with the invariant culture, so the timestamp never depends on the
            // machine's date format.
            var line = DateTime.Now.ToString(DateTimeFormat, CultureInfo.InvariantCulture) + " " + text;
            lock (_locker)
            {
                if (_buffer == null)
                {
                    return;
                }
                _buffer.Add(line);

                if (flush)
                {
                    // Monitor locks are re-entrant, so calling Flush while holding _locker does
                    // not deadlock.
                    Flush();
                }
            }
        }

        /// <summary>
        /// Counts only Before, Failed and Succeeded entries for the job across written and buffered
        /// lines. maxAttempts just reports the constant.
        /// </summary>
        public void CountAttempts(string job, out int startedAttempts, out int failedAttempts, out int succeededAttempts, out int maxAttempts)
        {
            startedAttempts = 0;
            failedAttempts = 0;
            succeededAttempts = 0;
            maxAttempts = MaxAttempts;
            lock (_locker)
            {
                foreach (var line in _contents.Concat(_buffer))
                {
                    var backupEvent = BackupEvent.Parse(line);
                    if (backupEvent == null || backupEvent.Job != job)
                    {
                        continue;
                    }

                    switch (backupEvent.Event)
                    {
                        case BackupEvent.Events.BeforeJob:
                            startedAttempts++;
                            break;
                        case BackupEvent.Events.FailedJob:
                            failedAttempts++;
                            break;
                        case BackupEvent.Events.SucceededJob:
                            succeededAttempts++;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the job's entries in log order and stops at the first limit reached. For example,
        /// Before, Failed, Before, Failed, Before, Failed returns false at the third Failed. The
        /// Before limit also covers starts that never logged a Failed entry. Any Succeeded or
        /// Nothing-to-do entry ends the job at once.
        /// </summary>
        private bool ShouldDoJob(string job, bool jobMustBeOutstanding = true)
        {
            var startedAttempts = 0;
            var failedAttempts = 0;
            lock (_locker)
            {
                foreach (var line in _contents.Concat(_buffer))
                {
                    var backupEvent = BackupEvent.Parse(line);
                    if (backupEvent == null || backupEvent.Job != job)
                    {
                        continue;
                    }

                    switch (backupEvent.Event)
                    {
                        case BackupEvent.Events.BeforeJob:
                            if (++startedAttempts >= (MaxAttempts * 2))
                            {
                                _outstandingJobs.Remove(job);
                                return false;
                            }
                            break;
                        case BackupEvent.Events.FailedJob:
                            if (++failedAttempts >= MaxAttempts)
                            {
                                _outstandingJobs.Remove(job);
                                return false;
                            }
                            break;
                        case BackupEvent.Events.SucceededJob:
                        case BackupEvent.Events.NothingToDo:
                            _outstandingJobs.Remove(job);
                            return false;
                    }
                }

                // Reached only if no limit hit. It returns false when no job is outstanding at
                // all, or when the job must be outstanding and isn't. The Nothing-to-do entry
                // logged here stays buffered until the next Flush.
                if (!_outstandingJobs.Any() || jobMustBeOutstanding && !_outstandingJobs.Contains(job))
                {
                    LogWithTimeStamp(string.Format(NothingToDoJob, job));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Passes false because ProcessDatabaseBackup is not in AllJobs. It still runs while any
        /// listed job is outstanding.
        /// </summary>
        public bool ShouldProcessDatabaseBackup { get { return ShouldDoJob(ProcessDatabaseBackup, false); } }
        public bool ShouldTryImportBackedUpMeasurementRawData { get { return ShouldDoJob(TryImportBackedUpMeasurementRawData); } }

        /// <summary>
        /// Returns a new set each call, so callers can remove jobs from it freely.
        /// </summary>
        public static ISet<string> AllJobs()
        {
            return new HashSet<string>()
            {
                TryImportBackedUpMeasurementRawData
            };
        }

        /// <summary>
        /// Log order is Before, then Succeeded or Failed, then After; an exception is logged and
        /// rethrown. The job leaves allJobs before the work runs, even if the work then fails. None
        /// of these entries is flushed here.
        /// </summary>
        public void RunJob(Action doWork, string job, ISet<string> allJobs = null)
        {
            try
            {
                LogWithTimeStamp(string.Format(BeforeJob, job));
                if (allJobs != null)
                {
                    allJobs.Remove(job);
                }
                doWork();
                LogWithTimeStamp(string.Format(SucceededJob, job));
            }
            catch
            {
                LogWithTimeStamp(string.Format(FailedJob, job));
                throw;
            }
            finally
            {
                LogWithTimeStamp(string.Format(AfterJob, job));
            }
        }

        /// <summary>
        /// For a Version of "7" this gives the folder BackupFor7 and, below, the log file
        /// BackupFor7\BackupFor7.log under BasePath.
        /// </summary>
        public string BackupForVersion { get { return "BackupFor" + Version; } }
        public string BackupSubDirectory { get { return BackupForVersion; } }
        /// <summary>
        /// If USERPROFILE is unset the variable is null and the path starts with a backslash.
        /// </summary>
        public string BasePath { get { return Environment.GetEnvironmentVariable("USERPROFILE") + "\\Jalmetix DorriNo Pharma\\Database"; } }
        public string BackupAbsolutePath { get { return BasePath + "\\" + BackupForVersion; } }
        public string BackupLogFileAbsolutePath { get { return _fileSystem.Path.Combine(BackupAbsolutePath, BackupForVersion + ".log"); } }

        public string Version { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Flushes pending lines, then nulls the buffer so further logging is ignored.
            lock (_locker)
            {
                if (_streamWriter != null)
                {
                    Flush();
                }

                _buffer = null;

                // Removes every job named by any entry in the log, including ones that only
                // started or failed. Afterwards the set holds only jobs the log never mentioned.
                if (_outstandingJobs != null)
                {
                    foreach (var line in _contents)
                    {
                        var backupEvent = BackupEvent.Parse(line);
                        if (backupEvent != null && !string.IsNullOrEmpty(backupEvent.Job))
                        {
                            _outstandingJobs.Remove(backupEvent.Job);
                        }
                    }
                }
            }

            // Closed only after the lock section so the final flush has written everything first.
            if (_streamWriter != null)
            {
                _streamWriter.Close();
                _streamWriter.Dispose();
            }

            if (_streamReader != null)
            {
                _streamReader.Close();
                _streamReader.Dispose();
            }

            if (_stream != null)
            {
                _stream.Close();
                _stream.Dispose();
            }
        }
    }
}
