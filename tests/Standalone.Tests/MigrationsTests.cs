using System.Data.Common;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using DorriNo.StandaloneApp.Backend;
using Xunit;

namespace Standalone.Tests
{
    /// <summary>The migrations DatabaseInitialiser.MigrateDb applies, scripted by EF's SQL Server generator (no server here).</summary>
    public class MigrationsTests
    {
        /// <summary>Answers the SQL Server provider's version question that a server would answer.</summary>
        private class SqlServer2008 : IManifestTokenResolver
        {
            public string ResolveManifestToken(DbConnection connection) => "2008";
        }

        [Fact]
        public void Every_context_scripts_from_an_empty_database_to_its_model()
        {
            DbConfiguration.Loaded += (sender, e) => e.ReplaceService<IManifestTokenResolver>((service, key) => new SqlServer2008());
            // EF still asks the (absent) server whether the database exists; a short timeout keeps that quick.
            var connectionString = new SqlConnectionStringBuilder(new LocalSettings(null).GetDatabaseConnectionString()) { ConnectTimeout = 1 };
            var targetDatabase = new DbConnectionInfo(connectionString.ConnectionString, "System.Data.SqlClient");

            // A missing Target throws MissingManifestResourceException; a last Target that is not the
            // model throws AutomaticMigrationsDisabledException.
            foreach (var config in new DbMigrationsConfiguration[]
            {
                new MeasurementService.Db.Migrations.Configuration(), new CaseReportService.Db.Migrations.Configuration(),
                new RalvoRix.Db.Migrations.Configuration(), new AuditLogService.Db.Migrations.Configuration()
            })
            {
                config.TargetDatabase = targetDatabase;
                var script = new MigratorScriptingDecorator(new DbMigrator(config)).ScriptUpdate(DbMigrator.InitialDatabase, null);
                Assert.Contains("__MigrationHistory", script);
            }
        }
    }
}
