/*
 * Takes a full or differential SQL Server backup of the database named by the DbDefaultName app
 * setting. It writes the backup to a time-stamped .bak file in the folder that the injected backup
 * configuration service returns. CreateBackup opens its own connection from the
 * DatabaseConnectionString entry, wraps it for SMO and runs the backup synchronously, and the
 * connection is disposed when the call returns or throws.
 */
using ConfigurationService.Repository.Interfaces;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Configuration;
using Microsoft.Data.SqlClient; // SMO 181 (the served version) takes Microsoft.Data.SqlClient connections
using System.IO;

namespace DatabaseBackupRestoreService
{
    public class BackupService
    {
        const string FullBackupName = "DorriNoLocal_full_{0}.bak";
        const string IncrementalBackupName = "DorriNoLocal_incremental_{0}.bak";
        readonly IDatabaseBackupConfigurationService _databaseBackupConfigurationService;

        public BackupService(IDatabaseBackupConfigurationService databaseBackupConfigurationService)
        {
            _databaseBackupConfigurationService = databaseBackupConfigurationService;
        }

        public void CreateBackup(bool incremental)
        {
            try
            {
                var connectionString = ConfigurationManager.ConnectionStrings["DatabaseConnectionString"];
                using (SqlConnection connection = new SqlConnection())
                {
                    connection.ConnectionString = connectionString.ConnectionString;
                    connection.Open();
                    ServerConnection serverConnection = new ServerConnection(connection);
                    Server server = new Server(serverConnection);
                    var config = _databaseBackupConfigurationService.GetConfiguration();
                    // Initialize overwrites any backup sets already in the target file. Checksum
                    // has the server verify pages while writing, and Incremental asks SMO for a
                    // differential backup.
                    Backup source = new Backup()
                    {
                        Action = BackupActionType.Database,
                        Database = ConfigurationManager.AppSettings["DbDefaultName"].ToString(),
                        Initialize = true,
                        Checksum = true,
                        Incremental = incremental,
                    };                
                    string location = config.DatabaseBackupLocation;
                    // For example, a differential taken at 14:05:09 gets a name with the date part
                    // and _14-05-09.bak. Two backups of one kind in the same second target one
                    // file, which Initialize overwrites.
                    string backUpFile = incremental ? string.Format(IncrementalBackupName, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")) : string.Format(FullBackupName, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
                    BackupDeviceItem bkpDevice = new BackupDeviceItem(Path.Combine(location, backUpFile), DeviceType.File);
                    source.Devices.Add(bkpDevice);
                    source.SqlBackup(server);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
