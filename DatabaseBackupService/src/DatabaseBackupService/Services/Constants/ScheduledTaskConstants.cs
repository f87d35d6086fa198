/*
 * Fixed names, descriptions and trigger intervals for the full and incremental backup scheduled
 * tasks, kept as constants so every place that refers to a task uses the same string.
 */
namespace DatabaseBackupService.Services.Constants
{
    public static class ScheduledTaskConstants
    {
        public const string FullBackupTaskName = "DorriNoLocal_FullBackup_Service";
        public const string FullBackupTaskDescription = "Create full backup of dorrino.local";
        /// <summary>
        /// The full interval, 7, is seven times the incremental one, 1.
        /// </summary>
        public const int FullBackupTriggerInterval = 7;
        public const string IncrementalBackupTaskName = "DorriNoLocal_IncrementalBackup_Service";
        public const string IncrementalBackupTaskDescription = "Create incremental backup of dorrino.local";
        public const int IncrementalBackupTriggerInterval = 1;
    }
}
