/*
 * Restores the DbDefaultName database over SMO from a base backup file and, if asked, a
 * differential file applied on top of it, then sets the database online. Sessions on an existing
 * copy are killed first, and the base restore replaces that copy.
 */
using DatabaseBackupRestoreService.Interfaces;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Configuration;
using Microsoft.Data.SqlClient; // SMO 181 (the served version) takes Microsoft.Data.SqlClient connections

namespace DatabaseBackupRestoreService
{
    public class RestoreService: IRestoreService
    {
        public void RestoreDatabase(string baseRestoreFile, string incrementalRestoreFile, bool incremental)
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

                    string databaseName = ConfigurationManager.AppSettings["DbDefaultName"].ToString();
                    Restore sqlRestoreBak = new Restore();
                    sqlRestoreBak.Database = databaseName;
                    // When a differential follows, the base restore must leave the database in the
                    // restoring state; otherwise it recovers the database at once.
                    sqlRestoreBak.NoRecovery = incremental;

                    // Dropping other sessions lets the restore take exclusive access. This is
                    // skipped when the database does not exist yet.
                    if (server.Databases[databaseName] != null)
                    {
                        server.KillAllProcesses(databaseName);
                    }              

                    sqlRestoreBak.Devices.AddDevice(baseRestoreFile, DeviceType.File);                    
                    sqlRestoreBak.ReplaceDatabase = true;
                    sqlRestoreBak.SqlRestore(server);

                    if (incremental)
                    {
                        Restore sqlRestoreLog = new Restore();
                        sqlRestoreLog.Database = databaseName;
                        // This second restore recovers the database and ends the restoring state
                        // left by the base restore.
                        sqlRestoreLog.NoRecovery = false;
                        sqlRestoreLog.Devices.AddDevice(incrementalRestoreFile, DeviceType.File);
                        sqlRestoreLog.SqlRestore(server);
                    }

                    server.Databases[databaseName].SetOnline();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
