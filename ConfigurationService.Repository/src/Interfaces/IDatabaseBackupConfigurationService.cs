/*
 * Contract for reading and writing the backup location and backup type, either together through
 * the DTO or one at a time.
 */
using DatabaseBackupService.Dto;

namespace ConfigurationService.Repository.Interfaces
{
    public interface IDatabaseBackupConfigurationService
    {
        void AddConfiguration(DatabaseBackupConfigurationDto databaseConfiguration);

        DatabaseBackupConfigurationDto GetConfiguration();

        string GetBackupLocation();

        DatabaseBackupType GetBackupType();

        void SetBackupLocation(string backupLocation);

        void SetBackupType(DatabaseBackupType databaseBackupType);
    }
}
