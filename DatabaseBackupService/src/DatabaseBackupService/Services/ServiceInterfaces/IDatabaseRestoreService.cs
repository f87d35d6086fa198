/*
 * Restores the database from a named backup file. It returns nothing, so callers learn of failure
 * only from exceptions.
 */
namespace DatabaseBackupService.Services.ServiceInterfaces
{
    public interface IDatabaseRestoreService
    {
        void RestoreDatabase(string backupFileName);
    }
}
