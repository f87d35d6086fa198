/*
 * Backup kinds. Undefined is zero, so an unset BackupType reads as Undefined.
 */
namespace DatabaseBackupService.Dto
{
    public enum DatabaseBackupType
    {
        Undefined = 0,
        Full = 1,
        Incremental = 2
    }
}
