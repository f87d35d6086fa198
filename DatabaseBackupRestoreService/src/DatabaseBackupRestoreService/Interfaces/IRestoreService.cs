/*
 * Restores the database from a base backup and an optional differential.
 */
namespace DatabaseBackupRestoreService.Interfaces
{
    public interface IRestoreService
    {
        void RestoreDatabase(string baseRestoreFile, string incrementalRestoreFile, bool incremental);
    }
}
