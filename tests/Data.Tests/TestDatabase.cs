/*
 * Provides the xUnit collection fixture for all "Database" tests. Its constructor recreates the
 * test database once from the schema files present, before the first test of the collection runs,
 * and every class in the collection then runs one after another against it. SchemaTests checks
 * that each file still equals the script Entity Framework generates for its context.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using AuditLogService.Db.Data;
using ConfigurationService.Repository.Data;
using CaseReportService.Db.Data;
using MeasurementService.Db.Data;
using Npgsql;
using RalvoRix.Db;
using WindowsAuthorizationService;
using WindowsLogService.Db;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The test database (the named connection in App.config), made anew from the shipped schema files in schema/.
    /// </summary>
    public sealed class TestDatabase
    {
        /// <summary>
        /// A missing "DatabaseConnectionString" entry makes this initializer throw, which fails
        /// every use of the type.
        /// </summary>
        public static readonly string ConnectionString = ConfigurationManager.ConnectionStrings["DatabaseConnectionString"].ConnectionString;

        /// <summary>
        /// Each schema file and the context whose model it holds.
        /// </summary>
        public static readonly Dictionary<string, Func<DbContext>> Schemas = new Dictionary<string, Func<DbContext>>
        {
            ["AuditLog"] = () => new AuditLogDbContext(ConnectionString, false),
            ["Configuration"] = () => new ConfigurationDbContext(),
            ["WindowsLog"] = () => new WindowsLogServiceDbContext(),
            ["Users"] = () => new DorriNoAuthorizationContext(),
            ["Indicator"] = () => new NorviViaDbContext(ConnectionString, false),
            ["IndicatorMaster"] = () => new NorviViaMasterDbContext(ConnectionString, false),
            ["Measurement"] = () => new MeasurementDbContext(ConnectionString, false),
            ["CaseReport"] = () => new CaseReportDbContext(ConnectionString, false),
        };

        public TestDatabase()
        {
            // Only schemas with a file in the schema folder are applied; a key without a file is
            // skipped.
            SchemaDatabase.Create(ConnectionString, Schemas.Keys.Where(s => File.Exists(Path.Combine(SchemaDatabase.Folder, s + ".sql"))).ToArray());
        }
    }

    /// <summary>
    /// The name binds [Collection("Database")] to this fixture, which xUnit creates once per run.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<TestDatabase>
    {
    }

    [Collection("Database")]
    public class SchemaTests
    {
        /// <summary>
        /// The shipped schema files are the provider's DDL for the models; DORRINO_WRITE_SCHEMA=1 writes them anew.
        /// </summary>
        [Fact]
        public void ShippedSchemaFilesMatchTheModels()
        {
            foreach (var schema in TestDatabase.Schemas)
            {
                string script;
                using (var context = schema.Value())
                    script = ((IObjectContextAdapter)context).ObjectContext.CreateDatabaseScript();
                var path = Path.Combine(SchemaDatabase.Folder, schema.Key + ".sql");
                // When the variable is "1", the file is rewritten first, so the assertion passes;
                // the database the fixture already built is not changed.
                if (Environment.GetEnvironmentVariable("DORRINO_WRITE_SCHEMA") == "1")
                    File.WriteAllText(path, script);
                // The comparison is exact, so whitespace and line endings in the file count.
                Assert.Equal(script, File.ReadAllText(path));
            }
        }
    }
}
