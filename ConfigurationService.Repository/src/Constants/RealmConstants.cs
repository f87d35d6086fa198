/*
 * Realm name that groups the database backup settings in the configuration table.
 */
namespace ConfigurationService.Repository.Constants
{
    public static class RealmConstants
    {
        public const string DatabaseBackupService = "DatabaseBackupService";
    }
}
