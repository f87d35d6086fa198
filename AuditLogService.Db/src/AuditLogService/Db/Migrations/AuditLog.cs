/*
 * Creates the audit schema's three tables: entries, scope rows tied to an entry by (EntryId,
 * Order), and a history table keyed by (Id, Version). A trigger on the entries table copies every
 * inserted or updated row into history. Down undoes this in reverse order: the trigger first, then
 * the foreign key and indexes, then the tables, with Entries dropped last.
 */
namespace AuditLogService.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Linq;
    
    public sealed partial class AuditLog : DbMigration
    {
        private const string ScopeTable = "AuditLog.EntryScope";
        private const string EntriesTable = "AuditLog.Entries";
        private const string EntriesHistoryTable = "AuditLog.EntriesHistory";

        /// <summary>
        /// Wraps each dot-separated part in square brackets, so "AuditLog.Entries" becomes
        /// "[AuditLog].[Entries]".
        /// </summary>
        private static string BracketifiedTableName(string fullyQualifiedTableName)
        {
            return string.Join(".", fullyQualifiedTableName.Split('.').Select(element => $"[{element}]"));
        }

        /// <summary>
        /// Keeps only the last name segment, so "AuditLog.Entries" with "IU" gives "TR_Entries_IU"
        /// and the schema is not part of the name.
        /// </summary>
        private static string GetTriggerName(string fullyQualifiedTableName, string action)
        {
            var tableName = fullyQualifiedTableName.Split('.').Last();
            return $"TR_{tableName}_{action}";
        }

        public override void Up()
        {
            CreateTable(
                 EntriesTable,
                 c => new
                 {
                     Id = c.Int(nullable: false, identity: true),
                     Version = c.Int(nullable: false),
                     Datasource = c.String(nullable: false, maxLength: 95, unicode:false),
                     UserName = c.String(maxLength: 95, unicode: false),
                     Action = c.String(nullable: false, maxLength: 255, unicode: false),
                     Time = c.DateTime(nullable: false),
                     BeginTime = c.DateTime(nullable: false),
                     EndTime = c.DateTime(),
                 })
                 .PrimaryKey(t => t.Id, clustered: true);

            // Scope rows use a composite key of EntryId and Order, so an entry can have several
            // ordered scope rows. The foreign key makes each EntryId refer to an existing entry.
            CreateTable(
                 ScopeTable,
                 c => new
                 {
                     EntryId = c.Int(nullable: false),
                     Order = c.Int(nullable: false),
                     UserName = c.String(maxLength: 95, unicode: false),
                     Domain = c.String(nullable:false, maxLength: 30, unicode:false),
                     SovdDomain = c.String(maxLength: 30, unicode: false),
                     DomainVersion = c.Int(),
                     Table = c.String(maxLength: 30, unicode: false),
                     VersionSource = c.String(maxLength: 30, unicode: false),
                     Version = c.Int(nullable: false),
                     CreatedTime = c.DateTime(nullable: false),
                     ReferenceDomain = c.String(maxLength: 30, unicode: false),
                     ReferenceDomainVersion = c.Int(),
                 })
                 .PrimaryKey(t => new { t.EntryId, t.Order })
                 .ForeignKey(EntriesTable, t => t.EntryId)
                 .Index(t => t.EntryId);

            // Same columns in the same order as Entries, but Id is not an identity column. The key
            // (Id, Version) means each insert or update of an entry must carry a Version not yet
            // stored for that Id, or the trigger's insert fails.
            CreateTable(
                 EntriesHistoryTable,
                 c => new
                 {
                     Id = c.Int(nullable: false),
                     Version = c.Int(nullable: false),
                     Datasource = c.String(nullable: false, maxLength: 95, unicode: false),
                     UserName = c.String(maxLength: 95, unicode: false),
                     Action = c.String(nullable: false, maxLength: 255, unicode: false),
                     Time = c.DateTime(nullable: false),
                     BeginTime = c.DateTime(nullable: false),
                     EndTime = c.DateTime(),
                 })
                .PrimaryKey(t => new { t.Id, t.Version })
                .Index(t => t.Id);

            // The INSERT has no column list and copies `SELECT * FROM inserted`, so it depends on
            // Entries and EntriesHistory keeping matching column order and types.
            var triggerSql = $"CREATE TRIGGER [{GetTriggerName(EntriesTable, "IU")}] " +
                $"ON {BracketifiedTableName(EntriesTable)} " +
                $"AFTER INSERT, UPDATE AS" +
                $"\r\n" +
                $"BEGIN" +
                $"\r\n    " +
                $"INSERT INTO {BracketifiedTableName(EntriesHistoryTable)}" +
                $"\r\n    " +
                $"SELECT * FROM inserted" +
                $"\r\n" +
                $"END";

            Sql(triggerSql);
        }
        
        public override void Down()
        {
            // Builds the same name as Up through GetTriggerName, so the two stay in step.
            Sql($"DROP TRIGGER [{GetTriggerName(EntriesTable, "IU")}]");

            // The foreign key goes before its tables are dropped. Entries is dropped after Scope
            // because Scope references it.
            DropForeignKey(ScopeTable, "EntryId", EntriesTable);
            DropIndex(ScopeTable, new[] { "EntryId" });
            DropIndex(EntriesHistoryTable, new[] { "Id" });
            DropTable(EntriesHistoryTable);
            DropTable(ScopeTable);
            DropTable(EntriesTable);
        }
    }
}
