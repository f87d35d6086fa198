// Stand-in for EntityFramework6.Npgsql: the EF6 provider services for the invariant name "Npgsql".
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure.Annotations;
using System.Linq;
using System.Text;

namespace Npgsql
{
    /// <summary>
    /// DbCreateDatabase and DbDeleteDatabase are not overridden, so the base DbProviderServices
    /// throws for them; EF6.Npgsql creates and drops the database itself.
    /// </summary>
    public class NpgsqlServices : DbProviderServices
    {
        public static NpgsqlServices Instance { get; } = new NpgsqlServices();

        static readonly NpgsqlProviderManifest Manifest = new NpgsqlProviderManifest();

        /// <summary>
        /// A fixed token, whatever the server; EF6.Npgsql derives its token from the server's
        /// version.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) => "PostgreSQL";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => Manifest;

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new NpgsqlCommand();
            foreach (var p in commandTree.Parameters)
            {
                var kind = p.Value.EdmType is EnumType e ? e.UnderlyingType.PrimitiveTypeKind : ((PrimitiveType)p.Value.EdmType).PrimitiveTypeKind;
                command.Parameters.Add(new NpgsqlParameter(p.Key, NpgsqlProviderManifest.Types[kind].DbType));
            }
            command.CommandText = new SqlGenerator(command).Generate(commandTree);
            return new NpgsqlCommandDefinition(command);
        }

        protected override void SetDbParameterValue(DbParameter parameter, TypeUsage parameterType, object value)
        {
            parameter.Value = value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var builder = new NpgsqlConnectionStringBuilder(connection.ConnectionString);
            var name = builder.Database;
            builder.Database = "postgres";
            using (var c = new NpgsqlConnection(builder.ConnectionString))
            using (var command = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @name", c))
            {
                command.Parameters.AddWithValue("name", name);
                c.Open();
                return command.ExecuteScalar() != null;
            }
        }

        // DDL for the store model: schemas, tables with primary keys, indexes, then foreign keys.
        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            var sql = new StringBuilder();
            var containers = storeItemCollection.GetItems<EntityContainer>();
            var sets = containers.SelectMany(c => c.BaseEntitySets.OfType<EntitySet>()).ToList();
            foreach (var schema in sets.Select(s => s.Schema).Distinct())
            {
                sql.AppendLine("CREATE SCHEMA IF NOT EXISTS " + SqlGenerator.Q(schema) + ";");
            }
            foreach (var set in sets)
            {
                var columns = set.ElementType.Properties.Select(p => "    " + SqlGenerator.Q(p.Name) + " " + ColumnType(p) + (p.Nullable ? "" : " NOT NULL"))
                    .Concat(new[] { "    PRIMARY KEY (" + Columns(set.ElementType.KeyMembers) + ")" });
                sql.AppendLine("CREATE TABLE " + SqlGenerator.Table(set) + " (\n" + string.Join(",\n", columns) + "\n);");
                var indexes = set.ElementType.Properties
                    .SelectMany(p => p.MetadataProperties.Where(m => m.Value is IndexAnnotation).SelectMany(m => ((IndexAnnotation)m.Value).Indexes)
                        .Select(i => (Name: i.Name ?? "IX_" + p.Name, Unique: i.IsUniqueConfigured && i.IsUnique, i.Order, Column: p)))
                    .GroupBy(i => i.Name);
                foreach (var index in indexes)
                {
                    sql.AppendLine("CREATE " + (index.Any(i => i.Unique) ? "UNIQUE " : "") + "INDEX " + SqlGenerator.Q((set.Table ?? set.Name) + "_" + index.Key)
                        + " ON " + SqlGenerator.Table(set) + " (" + Columns(index.OrderBy(i => i.Order).Select(i => i.Column)) + ");");
                }
            }
            foreach (var association in containers.SelectMany(c => c.BaseEntitySets.OfType<AssociationSet>()))
            {
                var constraint = association.ElementType.Constraint;
                var principal = association.AssociationSetEnds[constraint.FromRole.Name].EntitySet;
                var dependent = association.AssociationSetEnds[constraint.ToRole.Name].EntitySet;
                sql.AppendLine("ALTER TABLE " + SqlGenerator.Table(dependent) + " ADD CONSTRAINT " + SqlGenerator.Q(association.Name)
                    + " FOREIGN KEY (" + Columns(constraint.ToProperties) + ") REFERENCES " + SqlGenerator.Table(principal) + " (" + Columns(constraint.FromProperties) + ")"
                    + (constraint.FromRole.DeleteBehavior == OperationAction.Cascade ? " ON DELETE CASCADE" : "") + ";");
            }
            return sql.ToString();
        }

        static string Columns(IEnumerable<EdmMember> members) => string.Join(", ", members.Select(m => SqlGenerator.Q(m.Name)));

        static string ColumnType(EdmProperty p)
        {
            var name = p.TypeUsage.EdmType.Name == "nvarchar" ? "varchar" : p.TypeUsage.EdmType.Name;
            var type = name == "varchar" && p.MaxLength.HasValue ? "varchar(" + p.MaxLength + ")"
                : name == "numeric" && p.Precision.HasValue ? "numeric(" + p.Precision + ", " + (p.Scale ?? 0) + ")" : name;
            if (!p.IsStoreGeneratedIdentity) return type;
            return name == "uuid" ? type + " DEFAULT gen_random_uuid()" : type + " GENERATED BY DEFAULT AS IDENTITY";
        }
    }
}
