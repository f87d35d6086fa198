/*
 * Carries backup settings: where backups are written and which backup type to take.
 */
namespace DatabaseBackupService.Dto
{
    public class DatabaseBackupConfigurationDto
    {
        public string DatabaseBackupLocation { get; set; }
        public DatabaseBackupType BackupType {get; set;}
    }
}
