/*
 * Contract the backup controller uses to manage the full and incremental backup tasks. Each
 * changing call reports success as a bool, and the Get methods return task details, which the
 * controller treats as "task exists" when the result is non-null.
 */
using DatabaseBackupService.Dto;

namespace DatabaseBackupService.Services.ServiceInterfaces
{
    public interface IDatabaseBackupService
    {
        // Full Backup Functions
        bool CreateFullBackupTask();
        ScheduledTaskDto GetScheduledTaskFullBackup();
        bool DeleteFullBackupCmd();
        bool TriggerFullBackup(bool forceStart = false);
        // Incremental Backup Function
        bool CreateIncrementaBackupTask();
        ScheduledTaskDto GetScheduledTaskIncrementalBackup();
        bool DeleteIncrementalBackupCmd();
        bool TriggerIncrementalBackup(bool forceStart = false);
        // General
        bool SetBackupLocation();
    }
}
