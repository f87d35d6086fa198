/*
 * Stores and reads two database backup settings, the backup location and the backup type, as rows
 * in the DatabaseBackupService realm. Writes go through the repository's upsert, so repeated calls
 * overwrite the same two rows. When a row is absent, reads fall back to defaults: a folder beside
 * the entry assembly for the location, and Full for the type. The type is stored as the text from
 * ToString and parsed back with Enum.Parse, so reads rely on values written by this class.
 */
using ConfigurationService.Repository.Data;
using ConfigurationService.Repository.Interfaces;
using DatabaseBackupService.Dto;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace ConfigurationService.Repository
{
    public class DatabaseBackupConfigurationService: IDatabaseBackupConfigurationService
    {
        private readonly IConfigurationRepository _configurationRepository;

        /// <summary>
        /// Name keys of the two rows within the realm.
        /// </summary>
        private const string UserBackupLocation = "BackupLocation";
        private const string BackupType = "BackupType";

        public DatabaseBackupConfigurationService(IConfigurationRepository configurationRepository)
        {
            _configurationRepository = configurationRepository;
        }

        /// <summary>
        /// Saves the location first and then the type. Each save commits on its own, so a failure
        /// on the second leaves the first already saved.
        /// </summary>
        public void AddConfiguration(DatabaseBackupConfigurationDto databaseConfiguration)
        {

            var to_be_saved_db_conf_1 = new Properties()
            {
                Name = UserBackupLocation,
                Realm = ConfigurationService.Repository.Constants.RealmConstants.DatabaseBackupService,
                Value = databaseConfiguration.DatabaseBackupLocation
            };

            _configurationRepository.AddConfiguration(to_be_saved_db_conf_1);

            var to_be_saved_db_conf_2 = new Properties()
            {
                Name = BackupType,
                Realm = ConfigurationService.Repository.Constants.RealmConstants.DatabaseBackupService,
                Value = databaseConfiguration.BackupType.ToString()
            };

            _configurationRepository.AddConfiguration(to_be_saved_db_conf_2);
        }

        public DatabaseBackupConfigurationDto GetConfiguration()
        {
            return new DatabaseBackupConfigurationDto()
            {
                DatabaseBackupLocation = GetBackupLocation(),
                BackupType = GetBackupType()
            };
        }

        public string GetBackupLocation()
        {
            var dbBackupLocation = _configurationRepository.GetConfiguration(
                ConfigurationService.Repository.Constants.RealmConstants.DatabaseBackupService,
                UserBackupLocation);
                             

            // With no stored row, the entry assembly's folder is combined with the
            // BackupDefaultLocation setting; for example, C:\App and Backups give C:\App\Backups.
            // If the setting is an absolute path, Path.Combine returns it unchanged.
            if (dbBackupLocation == null)
            {
                var defaultLocation = ConfigurationManager.AppSettings["BackupDefaultLocation"].ToString();
                return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), defaultLocation);
            }
            else
            {
                return dbBackupLocation.Value;
            }
        }

        public DatabaseBackupType GetBackupType()
        {
            var dbBackupType = _configurationRepository.GetConfiguration(
                ConfigurationService.Repository.Constants.RealmConstants.DatabaseBackupService,
                BackupType);

            if (dbBackupType == null)
            {
                return DatabaseBackupType.Full;
            }
            else
            {
                // Enum.Parse throws if the stored text cannot be parsed as a DatabaseBackupType.
                return (DatabaseBackupType)Enum.Parse(typeof(DatabaseBackupType), dbBackupType.Value);
            }
        }

        /// <summary>
        /// Upserts only the location row and leaves the type row untouched.
        /// </summary>
        public void SetBackupLocation(string backupLocation)
        {
            var databaseBackupConfiguration = new Properties()
            {
                Name = UserBackupLocation,
                Realm = ConfigurationService.Repository.Constants.RealmConstants.DatabaseBackupService,
                Value = backupLocation
            };

            _configurationRepository.AddConfiguration(databaseBackupConfiguration);
        }

        public void SetBackupType(DatabaseBackupType databaseBackupType)
        {
            var databaseBackupConfiguration = new Properties()
            {
                Name = BackupType,
                Realm = ConfigurationService.Repository.Constants.RealmConstants.DatabaseBackupService,
                Value = databaseBackupType.ToString()
            };

            _configurationRepository.AddConfiguration(databaseBackupConfiguration);
        }
    }
}
