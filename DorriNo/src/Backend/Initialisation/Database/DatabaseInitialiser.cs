/*
 * Prepares the application's SQL Server database. InitialiseDatabase tries to open the database
 * connection string. If that fails, it creates the database (dropping it first in
 * drop-and-recreate mode) and sets up the SQL login named in that string. On every call it then
 * runs Entity Framework migrations for four data contexts and the embedded blob scripts.
 * Server-level statements such as create, drop, login and db_id use settings.ConnectionString,
 * while migrations, blobs and imports use GetDatabaseConnectionString. The class also holds
 * file-backup helpers that write timestamped lines which BackupEvent parses, and an import of
 * measurement raw data into blobs.
 */
using Autofac;
using DorriNo.Common.Autofac;
using DorriNo.Common.Compression;
using CaseReportService.Db;
using Fluent;
using log4net;
using MeasurementService.Db;
using RalvoRix.Db;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using DorriNo.Common.Db;
using Dapper;

namespace DorriNo.StandaloneApp.Backend.Initialisation.Database
{
    /// <summary>
    /// InitialiseDatabase treats only DropAndRecreate and DetachAndAttach specially; every other
    /// value takes the create-if-missing path without a forced drop.
    /// </summary>
    public enum DatabaseAttachments
    {
        ConnectOrAttach,
        DetachAndAttach,
        DropAndRecreate,
        MoveDatabaseFile,
        MoveDatabaseLogFile
    }

    /// <summary>
    /// Thrown by SafeOpen, wrapping the SqlException raised when a connection cannot be opened.
    /// </summary>
    public class OpenConnectionException : Exception
    {
        public OpenConnectionException(string message, SqlException e)
            : base(message, e)
        {
        }
    }

    /// <summary>
    /// Thrown by BackupFileIfExistsButBackupDoesNotExist when a copy fails, carrying both paths.
    /// </summary>
    public class BackupDatabaseException : Exception
    {
        public BackupDatabaseException(string message, string sourcePath, string destinationPath, Exception e) : base(message, e)
        {
            SourcePath = sourcePath;
            DestinationPath = destinationPath;
        }

        public string SourcePath { get; }

        public string DestinationPath { get; }
    }

    public class ProcessDatabaseBackupException : Exception
    {
        public ProcessDatabaseBackupException(string message, string version, int failedAttempts, int maxAttempts, Exception e) : base(message, e)
        {
            Version = version;
            FailedAttempts = failedAttempts;
            MaxAttempts = maxAttempts;
        }

        public string Version { get; }

        public int FailedAttempts { get; }

        public int MaxAttempts { get; }
    }

    [SingleInstance]
    public class DatabaseInitialiser
    {
        private readonly IFileSystem fileSystem;
        private readonly ISettings settings;
        private readonly ILog log;

        public DatabaseInitialiser(IFileSystem fileSystem, ISettings settings, ILog log)
        {
            this.fileSystem = fileSystem;
            this.settings = settings;
            this.log = log;

        }

        /// <summary>
        /// These templates are also turned into regular expressions by
        /// BackupEvent.ParseFileCopyInfo, so changing their wording stops existing log lines from
        /// being parsed.
        /// </summary>
        internal const string XxxDoesNotExist = "{0} does not exist";
        internal const string XxxAlreadyExists = "{0} already exists";
        internal const string XxxSuccessfullyCopiedToYyy = "{0} successfully copied to {1}";
        internal const string FailedToCopyXxxtoYyy = "Failed to copy {0} to {1}";
        internal const string Done = "Done";

        /// <summary>
        /// The result starts as true, so it is also true when the database opened at once; it is
        /// false only when creation was skipped or the creation mode did not create.
        /// </summary>
        public bool InitialiseDatabase(DatabaseAttachments attachment)
        {
            log.Info($"InitialiseDatabase, attachment={attachment}");

            var didCreateDatabase = true;

            if (!CheckDatabaseConnection())
            {
                // Pooled connections are cleared before dropping or creating, so open pooled
                // connections from earlier attempts do not block DROP DATABASE or get reused.
                SqlConnection.ClearAllPools();

                if (attachment == DatabaseAttachments.DropAndRecreate)
                {
                    DropDatabase();
                    didCreateDatabase = CreateDatabase(DatabaseCreationMode.Create);
                }
                else
                {
                    didCreateDatabase = CreateDatabaseIfNotExists(
                        attachment == DatabaseAttachments.DetachAndAttach);
                }
                // Runs only after a create attempt, using the user and password from the database
                // connection string.
                CreatePrivateConnection();
            }

            // Migrations and blob scripts run on every call, whether or not the database was just
            // created.
            MigrateDb();
            InitBlobsSchema();
            return didCreateDatabase;
        }

        /// <summary>
        /// Traced: "1.0" splits into "1" and "0" and joins to "10". Because that is not "511", the
        /// sequence yields "511" and then "10".
        /// </summary>
        private IEnumerable<string> Versions
        {
            get
            {
                // Database versions use the major and minor parts of the assembly version.
                var version = string.Join("", "1.0".Split('.').Take(2));
                
                if (version != "511")
                {
                    yield return "511";
                }

                yield return version;
            }
        }

        private string FormatBackupFor(string version)
        {
            return $"BackupFor{version}";
        }

        private string GetBackupSubDirectory(string version)
        {
            return FormatBackupFor(version);
        }

        /// <summary>
        /// Returns at once when the backup has no RawData column. Otherwise all non-null rows are
        /// loaded into memory from backupConnection, which must already be open. Each row is
        /// written to the main database as a blob only when its measurement exists there and its
        /// blob path is still free, so a rerun skips rows already imported. Insert failures are
        /// collected so the rest of the rows still run, then thrown at the end: a single failure as
        /// itself, several as an AggregateException.
        /// </summary>
        private void TryImportBackedUpMeasurementRawData(IProgress<int> progress, SqlConnection backupConnection, string suffix)
        {
            if (!ColumnExists("Measurement", "Measurements", "RawData", backupConnection))
            {
                return;
            }

            var now = DateTime.Now;
            var selectRawDataCommand = new SqlCommand(
                "SELECT [Id], [RawData] FROM [Measurement].[Measurements] WHERE [RawData] IS NOT NULL",
                backupConnection);
            var reader = selectRawDataCommand.ExecuteReader();
            var measurementsTable = new DataTable();

            measurementsTable.Load(reader);

            var selectionDuration = DateTime.Now - now;
                
            log.Debug($"Selecting RawData took {Math.Round(selectionDuration.TotalSeconds)} seconds.");
            
            using (var connection = new SqlConnection(settings.GetDatabaseConnectionString()))
            {
                SafeOpen(connection);
                var progressReported = -1;
                var rowsProcessed = 0;
                var exceptions = new List<SqlException>();

                foreach (DataRow dataRow in measurementsTable.Rows)
                {
                    var id = dataRow["Id"].ToString();
                    
                    if (MeasurementExists(id, connection))
                    {
                        var path = $"measurement/{id}/rawdata";

                        if (!BlobExists(path, connection))
                        {
                            var rawDataAsString = dataRow["RawData"].ToString();

                            // The text is encoded as UTF-16 (Encoding.Unicode) before GZip
                            // compression, and the Size column gets the compressed length.
                            var compressed = GZipHelper.Compress(Encoding.Unicode.GetBytes(rawDataAsString));

                            var insertBlobCommand = new SqlCommand(
                                $@"INSERT INTO [Blob].[Blobs] ([Path],[Blob],[Compressed],[Size]) VALUES (@path, @blob, 0, {compressed.Length})",
                                connection);

                            insertBlobCommand.Parameters.AddWithValue("@path", path);
                            insertBlobCommand.Parameters.AddWithValue("@blob", compressed);

                            try
                            {
                                insertBlobCommand.ExecuteNonQuery();
                            }
                            catch (SqlException e)
                            {
                                log.Error($"Failed to import blob {path} from {settings.GetDatabaseName(suffix)}", e);
                                
                                exceptions.Add(e);
                            }
                        }
                    }
                    else
                    {
                        log.Debug($"Ignoring RawData for unknown measurement {id}");
                    }

                    // Integer percentage; with 3 rows it gives 33, 66 and then 100. Progress is
                    // reported for every row, but the debug line is written only when the value
                    // rises, so at most once per percentage.
                    var percentageComplete = ((rowsProcessed += 1) * 100) / measurementsTable.Rows.Count;

                    progress.Report(percentageComplete);
                    
                    if (percentageComplete > progressReported)
                    {
                        progressReported = percentageComplete;
                        log.Debug($"Processed {percentageComplete}% of backed up RawData...");
                    }
                }

                if (exceptions.Any())
                {
                    if (exceptions.Count == 1)
                    {
                        throw exceptions[0];
                    }
                    throw new AggregateException(exceptions);
                }
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a T-SQL string literal; null stays
        /// null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Doubles closing brackets so the value can sit inside a [bracketed] T-SQL identifier.
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            return value?.Replace("]", "]]");
        }

        /// <summary>
        /// db_id returns NULL for an unknown name, which ExecuteScalar hands back as DBNull.Value.
        /// </summary>
        private bool DatabaseExists(string suffix = null)
        {
            var sql = $"SELECT db_id('{EscapeLiteral(settings.GetDatabaseName(suffix))}')";

            return ExecuteScalar(sql, "database-exists", suffix) != DBNull.Value;
        }

        /// <summary>
        /// Dapper's ExecuteScalar&lt;bool&gt; gives false when the query returns no row, and true
        /// for the selected 1; the three existence checks below rely on the same behaviour.
        /// </summary>
        private bool SchemaExists(string name, SqlConnection connection)
        {
            return connection.ExecuteScalar<bool>("SELECT  1\r\nFROM    INFORMATION_SCHEMA.SCHEMATA\r\nWHERE   schema_name = @name", new { name });
        }

        private bool TableExists(string tableSchema, string tableName, SqlConnection connection)
        {
            return connection.ExecuteScalar<bool>("SELECT  1\r\nFROM    INFORMATION_SCHEMA.TABLES\r\nWHERE   table_schema = @tableSchema AND table_name = @tableName", new { tableSchema, tableName });
        }

        private bool ColumnExists(string tableSchema, string tableName, string columName, SqlConnection connection)
        {
            var sql = @"SELECT  1
FROM   INFORMATION_SCHEMA.COLUMNS
WHERE  table_schema = @tableSchema AND table_name = @tableName AND column_name = @columName";

            return connection.ExecuteScalar<bool>(sql, new { tableSchema, tableName, columName });
        }

        private bool MeasurementExists(string Id, SqlConnection connection)
        {
            var sql = @"SELECT  1
FROM   Measurement.Measurements
WHERE  Id = @Id";

            return connection.ExecuteScalar<bool>(sql, new { Id });
        }

        private bool BlobExists(string path, SqlConnection connection)
        {
            var sql = @"SELECT  1
FROM   Blob.Blobs
WHERE  Path = @path";

            return connection.ExecuteScalar<bool>(sql, new { path });
        }

        /// <summary>
        /// The target is backupPath joined with the source file name. The method writes exactly one
        /// timestamped line per outcome and returns false when the source is missing or the target
        /// already exists. A failed copy writes its line first and is then rethrown as a
        /// BackupDatabaseException.
        /// </summary>
        private bool BackupFileIfExistsButBackupDoesNotExist(string fileName, string backupPath, TextWriter textWriter)
        {
            if (!fileSystem.File.Exists(fileName))
            {
                LogWithTimeStamp(textWriter, string.Format(XxxDoesNotExist, fileName));
                return false;
            }

            var backupFile = fileSystem.Path.Combine(backupPath, fileSystem.Path.GetFileName(fileName));

            if (fileSystem.File.Exists(backupFile))
            {
                LogWithTimeStamp(textWriter, string.Format(XxxAlreadyExists, backupFile));
                return false;
            }

            try
            {
                CopyFile(fileName, backupFile, true);

                LogWithTimeStamp(textWriter, string.Format(XxxSuccessfullyCopiedToYyy, fileName, backupFile));

                return true;
            }
            catch (Exception e)
            {
                var errorMessage = string.Format(FailedToCopyXxxtoYyy, fileName, backupFile);

                LogWithTimeStamp(textWriter, errorMessage);

                throw new BackupDatabaseException(errorMessage, fileName, backupFile, e);
            }
        }
        
        /// <summary>
        /// Looks for the first free name. For an existing a.mdf it tries a.mdf.bak, then
        /// a.mdf.bak.1, a.mdf.bak.2 and so on, because index 0 adds no number. It then copies or
        /// moves the file to that name and returns false when the original does not exist.
        /// </summary>
        private bool BackupFileIfExists(string fileName, string suffix = ".bak", bool keepOriginal = false)
        {
            var baseFileName = fileName;

            var fileIndex = 0;

            while (fileSystem.File.Exists(baseFileName))
            {
                baseFileName = fileName + suffix + (fileIndex > 0 ? "." + fileIndex : "");
                fileIndex++;
            }

            if (fileIndex > 0)
            {
                if (keepOriginal)
                {
                    return CopyFile(fileName, baseFileName);
                }

                return MoveFile(fileName, baseFileName);
            }

            return false;
        }

        /// <summary>
        /// Failures are logged and reported as false, never thrown.
        /// </summary>
        private bool MoveFile(string fileName, string destination)
        {
            log.Info($"Renaming {fileName} to {destination}");
            try
            {
                fileSystem.File.Move(fileName, destination);
                return true;
            }
            catch(Exception e)
            {
                log.Error($"Failed to rename {fileName} to {destination}: ", e);
            }
            return false;
        }

        /// <summary>
        /// Failures are logged and give false unless throwExceptionOnFailure is set, in which case
        /// the original exception is rethrown.
        /// </summary>
        private bool CopyFile(string fileName, string destination, bool throwExceptionOnFailure = false)
        {
            log.Info($"Copying {fileName} to {destination}");
            try
            {
                fileSystem.File.Copy(fileName, destination);
                return true;
            }
            catch (Exception e)
            {
                log.Error($"Failed to copy {fileName} to {destination}: ", e);
                if (throwExceptionOnFailure)
                {
                    throw;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the file existed and was deleted; a delete failure is logged, not
        /// thrown.
        /// </summary>
        private bool DeleteFileIfExists(string fileName)
        {
            if (fileSystem.File.Exists(fileName))
            {
                log.Info($"Deleting {fileName}");
                try
                {
                    fileSystem.File.Delete(fileName);
                    return true;
                }
                catch(Exception e)
                {
                    log.Error($"Failed to delete {fileName}: ", e);
                }
            }
            else
            {
                log.Info($"Not deleting {fileName}: Did not exist");
            }
            return false;
        }

        /// <summary>
        /// ROLLBACK IMMEDIATE rolls back other sessions' open transactions instead of waiting. A
        /// failure is logged and returns false.
        /// </summary>
        public bool BringDatabaseOnline(string suffix = null)
        {
            return ExecuteNonQuery(
                $"ALTER DATABASE [{EscapeIdentifier(settings.GetDatabaseName(suffix))}] SET ONLINE WITH ROLLBACK IMMEDIATE", "bring database online", false, suffix);
        }

        public bool DropDatabase()
        {
            // A failure, for example when the database is missing, is logged and returns false.
            return ExecuteNonQuery($"DROP DATABASE [{EscapeIdentifier(settings.GetDatabaseName())}]", "drop-database", false);
        }

        /// <summary>
        /// An existing database is first brought online. Without forceDetach the method stops and
        /// returns false; with it, the database is dropped and created again.
        /// </summary>
        public bool CreateDatabaseIfNotExists(bool forceDetach = false)
        {
            log.Info($"CreateDatabaseIfNotExists forceDetach={forceDetach}");
            if (DatabaseExists())
            {
                BringDatabaseOnline();

                if (forceDetach)
                {
                    log.Info($"Force detaching from database {settings.GetDatabaseName()} that already exists.");

                    DropDatabase();
                }
                else
                {
                    log.Info($"Database {settings.GetDatabaseName()} already exists.");
                    return false;
                }
            }

            return CreateDatabase();
        }

        /// <summary>
        /// Upper-cases only the first character using the current culture, so "abc" becomes "Abc";
        /// null and empty come back unchanged.
        /// </summary>
        private string CapitalizeFirstLetter(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            if (s.Length == 1)
            {
                return s.ToUpper();
            }
            return s.Remove(1).ToUpper() + s.Substring(1);
        }

        private bool CreateDatabase(DatabaseCreationMode databaseCreationMode = DatabaseCreationMode.TryAttachThenCreate, string subDirectory = null, string suffix = null)
        {
            // Both Create and TryAttachThenCreate lead to CREATE DATABASE, which throws on
            // failure. Any other mode returns false without running SQL.
            var create = databaseCreationMode == DatabaseCreationMode.Create || databaseCreationMode == DatabaseCreationMode.TryAttachThenCreate;

            var sql = $"CREATE DATABASE [{EscapeIdentifier(settings.GetDatabaseName(suffix))}]";

            if (create)
            {
                ExecuteNonQuery(sql, "create-database", true, suffix);

                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Writes a 19-character invariant timestamp and one space before the text, which is the
        /// layout BackupEvent.Parse expects.
        /// </summary>
        public static void LogWithTimeStamp(TextWriter textWriter, string text)
        {
            var dateTimeString = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss",
                CultureInfo.InvariantCulture);
            textWriter.WriteLine(dateTimeString + " " + text);
        }

        private void SafeOpen(SqlConnection connection)
        {
            try
            {
                connection.Open();
            }
            catch (SqlException e)
            {
                throw new OpenConnectionException("Failed to open connection", e);
            }
        }

        /// <summary>
        /// Runs against the server-level connection string, not the application database.
        /// </summary>
        public void InitDatabase()
        {
            using (var connection = new SqlConnection(settings.ConnectionString))
            {
                SafeOpen(connection);

                ExecuteScript("InitDatabase.sql", connection);
            }
        }

        public void InitBlobsSchema()
        {
            using (var connection = new SqlConnection(settings.GetDatabaseConnectionString()))
            {
                SafeOpen(connection);

                // The schema script runs only when the Blob schema is missing, while the two
                // scripts after it run on every call and so must tolerate being run again.
                if (!SchemaExists("Blob", connection))
                {
                    ExecuteScript("BlobSchema.sql", connection);
                }

                ExecuteScript("Blobs.sql", connection);
                
                ExecuteScript("BlobsProcedures.sql", connection);
            }
        }

        /// <summary>
        /// Each migration configuration gets its TargetDatabase replaced by the application
        /// connection string, and the four contexts are updated in this fixed order.
        /// </summary>
        public void MigrateDb()
        {
            SqlConnection.ClearAllPools();

            DbConnectionInfo targetDatabase = new DbConnectionInfo(settings.GetDatabaseConnectionString(), "System.Data.SqlClient");

            MigrateDb<MeasurementService.Db.Migrations.Configuration>(targetDatabase);
            MigrateDb<CaseReportService.Db.Migrations.Configuration>(targetDatabase);
            MigrateDb<RalvoRix.Db.Migrations.Configuration>(targetDatabase);
            MigrateDb<AuditLogService.Db.Migrations.Configuration>(targetDatabase);
        }

        /// <summary>
        /// A suffix is only added to the log label, for example "database-exists (x)". Each call
        /// opens and closes its own connection and rethrows after logging.
        /// </summary>
        public object ExecuteScalar(string sql, string sqlId, string suffix = null)
        {
            if (!string.IsNullOrWhiteSpace(suffix))
            {
                sqlId = $"{sqlId} ({suffix})";
            }

            using (var connection = new SqlConnection(settings.ConnectionString))
            {
                SafeOpen(connection);

                using (var command = new SqlCommand(sql, connection))
                {
                    try
                    {
                        var returnValue = command.ExecuteScalar();

                        log.Info($"ExecuteScalar({sqlId}) returns {returnValue}");

                        return returnValue;
                    }
                    catch (Exception e)
                    {
                        log.Error($"ExecuteScalar({sqlId}) caught unknown exception: ", e);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// SafeOpen runs outside the try, so an OpenConnectionException still escapes when
        /// throwExceptionOnFailure is false; that flag covers only failures of the command itself.
        /// </summary>
        public bool ExecuteNonQuery(string query, string sqlId, bool throwExceptionOnFailure = true, string suffix = null)
        {
            if (!string.IsNullOrWhiteSpace(suffix))
            {
                sqlId = $"{sqlId} ({suffix})";
            }

            if (log.IsInfoEnabled)
            {
                log.Info($"ExecuteNonQuery({sqlId})");
            }

            using (var connection = new SqlConnection(settings.ConnectionString))
            {
                SafeOpen(connection);

                using (var command = new SqlCommand(query, connection))
                {
                    try
                    {
                        var rowsAffected = command.ExecuteNonQuery();

                        log.Debug($"ExecuteNonQuery({sqlId}) returns {rowsAffected}");

                        return true;
                    }
                    catch (Exception e)
                    {
                        if (throwExceptionOnFailure)
                        {
                            log.Error($"ExecuteNonQuery({sqlId}) caught unknown exception: ", e);
                            throw;
                        }

                        log.Error($"Failed to {sqlId}: ", e);

                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the caller's already open connection through Dapper and returns its affected-row
        /// count; errors are logged and rethrown.
        /// </summary>
        public int Execute(SqlConnection connection, string sql, string sqlId, string suffix = null)
        {
            if (!string.IsNullOrWhiteSpace(suffix))
            {
                sqlId = $"{sqlId} ({suffix})";
            }

            if (log.IsInfoEnabled)
            {
                log.Info($"Execute({sqlId})");
            }

            try
            {
                var rowsAffected = connection.Execute(sql);

                log.Debug($"Execute({sqlId}) returns {rowsAffected}");

                return rowsAffected;
            }
            catch (Exception e)
            {
                log.Error($"Execute({sqlId}) caught unknown exception: ", e);
                throw;
            }
        }


        /// <summary>
        /// Creates the SQL login from the application connection string only if it does not exist
        /// yet, with password policy checks turned off. It then grants VIEW SERVER STATE and the
        /// dbcreator role and runs the user script on the server connection. Failures of the three
        /// statements are only logged.
        /// </summary>
        private void CreatePrivateConnection()
        {
            var builder = new SqlConnectionStringBuilder(settings.GetDatabaseConnectionString());

            var username = builder.UserID;
            var password = builder.Password;

            ExecuteNonQuery(
                $@"IF NOT EXISTS (SELECT name FROM master.sys.sql_logins WHERE name = '{
                        EscapeLiteral(username)
                    }') BEGIN CREATE LOGIN [{EscapeIdentifier(username)}] WITH PASSWORD = '{EscapeLiteral(password)}', CHECK_POLICY = OFF; END",
                "create user for login", false);

            ExecuteNonQuery($"GRANT VIEW SERVER STATE TO [{EscapeIdentifier(username)}]", "create user for login", false);
            ExecuteNonQuery($"EXECUTE sp_addsrvrolemember '{EscapeLiteral(username)}' , 'dbcreator'", "create user for login", false);

            using (var connection = new SqlConnection(settings.ConnectionString))
            {
                SafeOpen(connection);

                ExecuteScript("DorrinoPharmaUser.sql", connection);
            }
        }

        private string ReadScript(string filename)
        {
            var assembly = Assembly.GetExecutingAssembly();

            // Single throws when no embedded resource name, or more than one, ends with "." plus
            // the file name.
            var resourceName = assembly.GetManifestResourceNames().Single(str => str.EndsWith("." + filename));

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// GO separates batches for client tools and is not T-SQL, so the script is split on lines
        /// holding only GO, in any case. Blank parts are skipped, and the rest are numbered from 1
        /// in the log labels.
        /// </summary>
        private void ExecuteScript(string filename, SqlConnection connection)
        {
            // Process each batch separately
            var commandStrings = Regex.Split(ReadScript(filename), "^\\s*GO\\s*$",
                RegexOptions.Multiline | RegexOptions.IgnoreCase);

            var commandNumber = 1;

            foreach (var commandString in commandStrings.Where(commandString => commandString.Trim() != ""))
            {
                Execute(connection, commandString, $"{filename}, part {commandNumber}");

                commandNumber++;
            }
        }

        private void MigrateDb<T>(DbConnectionInfo targetDatabase) where T : DbMigrationsConfiguration, new()
        {
            var config = new T()
            {
                TargetDatabase = targetDatabase
            };

            // Update applies every pending migration of that configuration to the target database.
            new DbMigrator(config).Update();
        }

        /// <summary>
        /// Any exception while opening, not only SqlException, counts as no working connection.
        /// </summary>
        private bool CheckDatabaseConnection()
        {
            try
            {
                using (var connection = new SqlConnection(settings.GetDatabaseConnectionString()))
                {
                    connection.Open();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
