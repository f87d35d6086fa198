/*
 * Adds a full database backup to a system report archive. It creates a temporary file and has SQL
 * Server back the database up into it through the write context. It then zips that file into the
 * archive as database.bak and deletes the temporary file. A new instance is created for each
 * dependency.
 */
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using log4net;
using RalvoRix.Db;
using System.Data.Entity;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace DorriNo.StandaloneApp.Frontend.SystemReport.Modules
{
    [InstancePerDependency]
    internal class DatabaseSystemReportModule : SystemReportModule
    {
        private readonly IDatabaseFactory<NorviViaDbContext> databaseFactory;
        private readonly ILog log;

        public DatabaseSystemReportModule(
            IDatabaseFactory<NorviViaDbContext> databaseFactory,
            ILog log,
            IFileSystem fileSystem) : base(fileSystem)
        {
            this.databaseFactory = databaseFactory;
            this.log = log;
        }

        protected override string PathInArchive => "database.bak";

        public override Task GenerteReport(ZipArchive archive, CancellationToken ct)
        {
            // GetTempFileName creates an empty file and returns its path, so tempDirectory holds a
            // file path.
            var tempDirectory = Path.GetTempFileName();

            log.Info("Backing up database to " + tempDirectory);

            this.BackupDatabase(tempDirectory);

            log.Info("Adding database as " + this.PathInArchive);

            ZipFile(tempDirectory, this.PathInArchive, archive);

            // Runs only after the zip entry is written, because the backup file is the entry's
            // source.
            fileSystem.File.Delete(tempDirectory);

            return Task.CompletedTask;
        }

        private void BackupDatabase(string path)
        {
            var context = this.databaseFactory.Get(AccessMode.Write);
            // Takes the catalog name from the context's connection, so the backup covers whichever
            // database that context uses.
            var databaseName = context.Database.Connection.Database;
            var backupStatement = "BACKUP DATABASE @p0 TO DISK = @p1 WITH FORMAT";

            // Runs without a surrounding transaction because SQL Server rejects BACKUP inside one.
            // The name and path are passed as the parameters @p0 and @p1, and WITH FORMAT
            // overwrites whatever the target file held.
            context.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, backupStatement, databaseName, path);
        }
    }
}
