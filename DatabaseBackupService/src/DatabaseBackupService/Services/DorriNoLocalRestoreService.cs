/*
 * Restores the database from a backup file name resolved inside the configured backup folder. The
 * resolved path is rejected unless it stays within that folder and names a full or incremental
 * backup; an incremental file is paired with the newest qualifying full backup beside it. Both
 * paths and the incremental flag then go to the injected restore service.
 */
using ConfigurationService.Repository.Interfaces;
using DatabaseBackupRestoreService.Interfaces;
using DatabaseBackupService.Dto;
using DatabaseBackupService.Exceptions;
using DatabaseBackupService.Services.ServiceInterfaces;
using System;
using System.IO;

namespace DatabaseBackupService.Services
{
    public class DorriNoLocalRestoreService : IDatabaseRestoreService
    {
        /// <summary>
        /// Search pattern for Directory.GetFiles, not a suffix compared directly.
        /// </summary>
        private const string BackupExtension = "*.bak";
        /// <summary>
        /// The backup kind is decided by these substrings anywhere in a file name, compared
        /// case-sensitively.
        /// </summary>
        private const string FullBackupName = "DorriNoLocal_full";
        private const string IncrementalBackupName = "DorriNoLocal_incremental";

        private readonly IDatabaseBackupConfigurationService _databaseBackupConfigurationService;
        private readonly IRestoreService _restoreService;

        public DorriNoLocalRestoreService(IDatabaseBackupConfigurationService databaseBackupConfigurationService, IRestoreService restoreService)
        {
            _databaseBackupConfigurationService = databaseBackupConfigurationService;
            _restoreService = restoreService;
        }

        public void RestoreDatabase(string backupFileName)
        {
            var backupLocation = _databaseBackupConfigurationService.GetBackupLocation();
            var backupPath = Path.Combine(backupLocation, backupFileName);
            string backupFolder;
            try
            {
                // An empty location becomes the current directory. GetFullPath also collapses
                // segments such as "..", so a name like ..\other.bak resolves outside the folder
                // and is caught below.
                backupFolder = Path.GetFullPath(string.IsNullOrEmpty(backupLocation) ? "." : backupLocation);
                backupPath = Path.GetFullPath(backupPath);
            }
            catch 
            {
                // Paths that GetFullPath cannot parse end the call without a restore and without
                // an error.
                return;
            }
            // A path outside the backup folder is reported as a missing file.
            if (!IsInsideFolder(backupPath, backupFolder))
            {
                throw new FileNotFoundException();
            }
            var backupName = Path.GetFileName(backupPath);
            var backupType = CheckBackupType(backupName);
            if (backupType == DatabaseBackupType.Undefined)
            {
                throw new FileNotFoundException();
            }
            var incremental = (backupType == DatabaseBackupType.Incremental);
            // For a full backup both paths are the same file and the flag is false.
            var fullBackupPath = backupPath;
            if (incremental)
            {
                // May be an empty string when no full backup fits the window; it is passed on
                // unchanged.
                fullBackupPath = GetLastFullBackup(backupPath);
            }

            _restoreService.RestoreDatabase(fullBackupPath, backupPath, incremental);
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // The trailing separator keeps sibling folders out: for folder C:\Backups,
            // C:\BackupsOld\x.bak fails because it does not start with C:\Backups\. The comparison
            // ignores case, as Windows paths do.
            var root = folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private DatabaseBackupType CheckBackupType(string backupName)
        {
            // Full is tested first, so a name containing both substrings counts as full.
            if (backupName.Contains(FullBackupName))
            {
                return DatabaseBackupType.Full;
            }
            if (backupName.Contains(IncrementalBackupName))
            {
                return DatabaseBackupType.Incremental;
            }
            return DatabaseBackupType.Undefined;
        }

        /// <summary>
        /// Accepts only full .bak files created in the 7 days before the incremental. Example: an
        /// incremental from Wednesday 10:00 accepts fulls from the previous Wednesday 10:00 up to
        /// just before it. When several qualify, the newest one is kept. Returns an empty
        /// string when none qualify.
        /// </summary>
        private string GetLastFullBackup(string incrementalBackupPath)
        {
            // Only files directly in the incremental's own folder are considered.
            var backups = Directory.GetFiles(Path.GetDirectoryName(incrementalBackupPath), BackupExtension, SearchOption.TopDirectoryOnly);
            var lastFullBackup = string.Empty;
            var lastFullBackupTime = DateTime.MinValue;
            var incrementalBackupTime = System.IO.File.GetCreationTime(incrementalBackupPath);
            foreach (var backup in backups)
            {
                var full = backup.Contains(FullBackupName);
                var backupTime = System.IO.File.GetCreationTime(backup);
                // The running maximum starts at DateTime.MinValue, so the first qualifying file is
                // always taken, and a later one replaces it only if strictly newer; files with
                // equal times keep the one enumerated first.
                if (full && backupTime < incrementalBackupTime && backupTime > incrementalBackupTime.AddDays(-7) && backupTime > lastFullBackupTime)
                {
                    lastFullBackup = backup;
                    lastFullBackupTime = backupTime;
                }
            }
            return lastFullBackup;
        }
    }
}
