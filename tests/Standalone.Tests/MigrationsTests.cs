/*
 * Checks the EF migrations of four contexts without a database server. The static constructor
 * swaps in a fixed SQL Server version answer before EF loads its configuration, and the
 * connection's one-second timeout keeps EF's existence check short. The first test scripts each
 * context from an empty database to its latest migration. The second test creates each migration
 * by reflection and runs Up, which only records operations. It replays those operations on an
 * in-memory map of tables and columns, then compares the final map with the store tables read from
 * the context's EDMX.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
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
            /// <summary>
            /// A fixed token lets the provider choose its SQL Server 2008 manifest without opening
            /// a connection.
            /// </summary>
            public string ResolveManifestToken(DbConnection connection) => "2008";
        }

        static MigrationsTests()
        {
            // The handler must be in place before EF loads its DbConfiguration, which happens on
            // the first DbMigrator or context, so it sits in the static constructor that runs
            // before any test.
            DbConfiguration.Loaded += (sender, e) => e.ReplaceService<IManifestTokenResolver>((service, key) => new SqlServer2008());
        }

        // EF still asks the (absent) server whether the database exists; a short timeout keeps that quick.
        private static readonly DbConnectionInfo TargetDatabase = new DbConnectionInfo(
            new SqlConnectionStringBuilder(new LocalSettings(null).GetDatabaseConnectionString()) { ConnectTimeout = 1 }.ConnectionString,
            "System.Data.SqlClient");

        /// <summary>The contexts in the order MigrateDb migrates them.</summary>
        private static IEnumerable<DbMigrationsConfiguration> Configurations() => new DbMigrationsConfiguration[]
        {
            new MeasurementService.Db.Migrations.Configuration(), new CaseReportService.Db.Migrations.Configuration(),
            new RalvoRix.Db.Migrations.Configuration(), new AuditLogService.Db.Migrations.Configuration()
        };

        [Fact]
        public void Every_context_scripts_from_an_empty_database_to_its_model()
        {
            // A missing Target throws MissingManifestResourceException; a last Target that is not the
            // model throws AutomaticMigrationsDisabledException.
            foreach (var config in Configurations())
            {
                // Without this, DbMigrator would take its connection from the configuration file
                // rather than from the short-timeout connection.
                config.TargetDatabase = TargetDatabase;
                // A null target means the latest migration, so the script covers every migration
                // from InitialDatabase onward.
                var script = new MigratorScriptingDecorator(new DbMigrator(config)).ScriptUpdate(DbMigrator.InitialDatabase, null);
                // The history table is created by the first script step, so its name shows that
                // scripting began from an empty database.
                Assert.Contains("__MigrationHistory", script);
            }
        }

        /// <summary>
        /// Replays each context's operations in Id order on its tables and columns (letter case ignored, as SQL Server
        /// does): SQL Server refuses to rename, alter or drop what is not there and to create or add what is, so such an
        /// operation would stop Update. The path must end with the model's tables and columns.
        /// </summary>
        [Fact]
        public void Every_context_replays_on_the_tables_its_migrations_expect_and_ends_at_the_model()
        {
            // Operations is non-public on DbMigration, so it is read by reflection once and reused
            // for each migration.
            var operationsProperty = typeof(DbMigration).GetProperty("Operations", BindingFlags.Instance | BindingFlags.NonPublic);
            // Faults from every context are gathered, so one failing run lists all problems at
            // once.
            var faults = new List<string>();
            foreach (var config in Configurations())
            {
                // This map is new for each context, so one context never sees another's tables.
                // Keys are "schema.name", matched in any letter case.
                var tables = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
                // Only types in the configuration's migrations namespace that are both DbMigration
                // and IMigrationMetadata are used. They are ordered by an ordinal sort of their
                // Id.
                foreach (var migration in config.MigrationsAssembly.GetTypes()
                    .Where(t => t.Namespace == config.MigrationsNamespace && typeof(DbMigration).IsAssignableFrom(t) && typeof(IMigrationMetadata).IsAssignableFrom(t))
                    .Select(t => (DbMigration)Activator.CreateInstance(t))
                    .OrderBy(m => ((IMigrationMetadata)m).Id, StringComparer.Ordinal))
                {
                    // Up fills the instance's Operations list and does not touch a database. Each
                    // instance is used once, so no operation is recorded twice.
                    migration.Up();
                    foreach (var operation in (IEnumerable<MigrationOperation>)operationsProperty.GetValue(migration))
                    {
                        // Each fault is prefixed with the Id of the migration that caused it.
                        Replay(tables, operation, fault => faults.Add($"{((IMigrationMetadata)migration).Id}: {fault}"));
                    }
                }

                // Tables the model does not map (AuditLog's EntriesHistory, its trigger's copy) are the migrations' own.
                foreach (var model in ModelTables(config))
                {
                    // If the path never created a model table, an empty set stands in for it, so
                    // every model column is reported as missing.
                    var path = tables.TryGetValue(model.Key, out var pathColumns) ? pathColumns : new HashSet<string>();
                    // The two set differences report columns in both directions: extra columns on
                    // the path, then columns missing from it.
                    faults.AddRange(path.Except(model.Value, StringComparer.OrdinalIgnoreCase).Select(c => $"{config.ContextType.Name} path ends with {model.Key}.{c}, which the model has not"));
                    faults.AddRange(model.Value.Except(path, StringComparer.OrdinalIgnoreCase).Select(c => $"{config.ContextType.Name} model has {model.Key}.{c}, which the path does not end with"));
                }
            }

            // The assertion message lists every fault, one per line.
            Assert.True(faults.Count == 0, string.Join(Environment.NewLine, faults));
        }

        /// <summary>
        /// Only table and column create, drop, add, alter and rename are tracked. Any other
        /// operation matches no case and is ignored.
        /// </summary>
        private static void Replay(Dictionary<string, HashSet<string>> tables, MigrationOperation operation, Action<string> fault)
        {
            // The table's columns once the column's presence is checked; a missing table is reported once.
            HashSet<string> Columns(string table, string verb, string column, bool present)
            {
                // For a missing table, a throwaway set is returned. The caller's Add or Remove
                // then changes nothing, and no table is created.
                if (!tables.TryGetValue(table, out var columns))
                {
                    fault($"{verb} {table}.{column}, but there is no table {table}");
                    return new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }

                // present is true when the column must exist. For example, adding a column that is
                // already there reports "adds T.X, which is there".
                if (columns.Contains(column) != present) fault($"{verb} {table}.{column}, which is {(present ? "not " : "")}there");
                return columns;
            }

            switch (operation)
            {
                case CreateTableOperation create:
                    if (tables.ContainsKey(create.Name)) fault($"creates table {create.Name}, which is there");
                    // On a duplicate create, the fault is reported but the table is still
                    // replaced. Replay then continues with the new column list.
                    tables[create.Name] = new HashSet<string>(create.Columns.Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
                    break;
                case DropTableOperation drop:
                    // Remove returns false when the table is absent, so one call both checks and
                    // drops it.
                    if (!tables.Remove(drop.Name)) fault($"drops table {drop.Name}, which is not there");
                    break;
                case AddColumnOperation add:
                    Columns(add.Table, "adds", add.Column.Name, false).Add(add.Column.Name);
                    break;
                case AlterColumnOperation alter:
                    Columns(alter.Table, "alters", alter.Column.Name, true);
                    break;
                case DropColumnOperation drop:
                    Columns(drop.Table, "drops", drop.Name, true).Remove(drop.Name);
                    break;
                case RenameColumnOperation rename:
                    // If the new name is already taken, the rename still goes ahead after the
                    // fault. Because the columns form a set, the name appears only once.
                    var columns = Columns(rename.Table, "renames", rename.Name, true);
                    if (columns.Contains(rename.NewName)) fault($"renames to {rename.Table}.{rename.NewName}, which is there");
                    columns.Remove(rename.Name);
                    columns.Add(rename.NewName);
                    break;
                case RenameTableOperation rename:
                    // NewName is a bare name. The schema prefix, up to and including the last dot,
                    // is kept. For example, "dbo.Foo" renamed to "Bar" becomes "dbo.Bar". With no
                    // dot, LastIndexOf gives -1, so the prefix is empty.
                    var newName = rename.Name.Substring(0, rename.Name.LastIndexOf('.') + 1) + rename.NewName;
                    if (tables.ContainsKey(newName)) fault($"renames table {rename.Name} to {newName}, which is there");
                    // The columns move to the new key only when the old table exists.
                    if (!tables.TryGetValue(rename.Name, out var renamed)) fault($"renames table {rename.Name}, which is not there");
                    else
                    {
                        tables.Remove(rename.Name);
                        tables[newName] = renamed;
                    }
                    break;
            }
        }

        /// <summary>The model's tables (schema.name) and their columns, from the store part of its EDMX.</summary>
        private static Dictionary<string, HashSet<string>> ModelTables(DbMigrationsConfiguration config)
        {
            var edmx = new StringWriter();
            // The context is built against the same TargetDatabase, so writing the EDMX uses the
            // replaced manifest token and needs no server.
            using (var context = new DbContextInfo(config.ContextType, TargetDatabase).CreateInstance())
            using (var writer = XmlWriter.Create(edmx))
            {
                EdmxWriter.WriteEdmx(context, writer);
            }

            // The namespace of the EDMX storage model (SSDL); only elements in it are read.
            XNamespace ssdl = "http://schemas.microsoft.com/ado/2009/11/edm/ssdl";
            // Single throws unless the EDMX holds exactly one storage schema.
            var schema = XDocument.Parse(edmx.ToString()).Descendants(ssdl + "Schema").Single();
            // The key is the set's Schema plus its Table attribute, or its Name when Table is
            // absent. The set's columns come from the EntityType whose "Self." name matches the
            // set's EntityType attribute. Two sets that map to the same key would make
            // ToDictionary throw.
            return schema.Descendants(ssdl + "EntitySet").ToDictionary(
                set => $"{(string)set.Attribute("Schema")}.{(string)set.Attribute("Table") ?? (string)set.Attribute("Name")}",
                set => new HashSet<string>(
                    schema.Elements(ssdl + "EntityType").Single(type => $"Self.{(string)type.Attribute("Name")}" == (string)set.Attribute("EntityType"))
                        .Elements(ssdl + "Property").Select(p => (string)p.Attribute("Name")),
                    StringComparer.OrdinalIgnoreCase),
                StringComparer.OrdinalIgnoreCase);
        }
    }
}
