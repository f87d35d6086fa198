/*
 * Declares a RestEase interface for the database backup endpoints under /api/databasebackup.
 * RestEase sends each undecorated parameter as a query-string value.
 */
using System.Threading.Tasks;
using System.Net.Http;
using RestEase;
using DatabaseBackupService.Dto;

namespace DatabaseBackupService.Client
{
  public interface IDatabaseBackupApi
  {
    [Get("/api/databasebackup/createbackup")]
    Task<HttpResponseMessage> CreateBackup();

    [Delete("/api/databasebackup/deletebackup")]
    Task<HttpResponseMessage> DeleteBackup(DatabaseBackupType backupType);

    /// <summary>
    /// forceStart defaults to false and is sent with the backup type.
    /// </summary>
    [Get("/api/databasebackup/triggerbackup")]
    Task<HttpResponseMessage> TriggerBackup(DatabaseBackupType backupType, bool forceStart = false);

    /// <summary>
    /// Only this call and GetBackupConfiguration deserialize the body into a DTO. The other calls
    /// return the raw response, so the caller reads its status and content itself.
    /// </summary>
    [Get("/api/databasebackup/getbackup")]
    Task<ScheduledTaskDto> GetBackup(DatabaseBackupType backupType);

    [Get("/api/databasebackup/restorebackup")]
    Task<HttpResponseMessage> RestoreBackup(string backupFileName);

    [Get("/api/databasebackup/getBackupConfiguration")]
    Task<DatabaseBackupConfigurationDto> GetBackupConfiguration();

    [Get("/api/databasebackup/setbackuplocation")]
    Task<HttpResponseMessage> SetBackupLocation();

    [Get("/api/databasebackup/setbackuptype")]
    Task<HttpResponseMessage> SetBackupType(DatabaseBackupType databaseBackupType);
  }
}
