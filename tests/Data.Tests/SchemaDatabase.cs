/*
 * Recreates a PostgreSQL database from the schema files. It finds the schema folder by walking up
 * from the test binaries, builds connection strings for named databases, drops and creates the
 * database, and then runs each requested schema script in the order given.
 */
using System;
using System.IO;
using Npgsql;

namespace Data.Tests
{
    /// <summary>
    /// A database made anew from the shipped schema files (schema/NAME.sql); the test projects that need one link this file.
    /// </summary>
    public static class SchemaDatabase
    {
        public static string Folder
        {
            get
            {
                var folder = AppDomain.CurrentDomain.BaseDirectory;
                // Trimming the trailing separator makes GetDirectoryName return the parent; with
                // no "schema" folder in any ancestor, it finally returns null and Path.Combine
                // throws.
                while (!Directory.Exists(Path.Combine(folder, "schema")))
                    folder = Path.GetDirectoryName(folder.TrimEnd('/', '\\'));
                return Path.Combine(folder, "schema");
            }
        }

        /// <summary>The named database on the tests' PostgreSQL server (DORRINO_POSTGRES, else the local one).</summary>
        public static string ConnectionString(string database) => new NpgsqlConnectionStringBuilder(
            Environment.GetEnvironmentVariable("DORRINO_POSTGRES") ?? "Host=localhost;Username=postgres;Password=postgres") { Database = database }.ConnectionString;

        public static void Create(string connectionString, params string[] schemas)
        {
            var name = new NpgsqlConnectionStringBuilder(connectionString).Database;
            // The drop and create go through the "postgres" database because a database cannot be
            // dropped over a connection to itself; FORCE ends other sessions on it first.
            Execute(new NpgsqlConnectionStringBuilder(connectionString) { Database = "postgres" }.ConnectionString,
                "DROP DATABASE IF EXISTS \"" + name + "\" WITH (FORCE)", "CREATE DATABASE \"" + name + "\"");
            foreach (var schema in schemas)
                Execute(connectionString, File.ReadAllText(Path.Combine(Folder, schema + ".sql")));
        }

        private static void Execute(string connectionString, params string[] statements)
        {
            using (var connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                // All statements share one open connection, and each runs as its own command.
                foreach (var statement in statements)
                    using (var command = new NpgsqlCommand(statement, connection))
                        command.ExecuteNonQuery();
            }
        }
    }
}
