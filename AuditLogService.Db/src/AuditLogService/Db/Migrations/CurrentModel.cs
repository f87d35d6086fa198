/*
 * Moves the AuditLog schema from the old entry shape to a new one. The old shape has data source,
 * user name, action and time columns on Entries, and domain, table and version columns on
 * EntryScope. The new one puts initiator, operation, start time and version time on Entries, and
 * an entity type, id, version and state with audit fields on each EntryScope row. Up drops the
 * EntryScope-to-Entries key, adds columns, restores the key with cascading delete and then drops
 * the old columns. Down undoes each step. Dropped columns take their data with them, so Down
 * brings back empty columns, not the old values.
 */
namespace AuditLogService.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CurrentModel : DbMigration
    {
        public override void Up()
        {
            // The key is dropped first and re-added below with cascadeDelete, because a foreign
            // key's delete rule cannot be altered in place.
            DropForeignKey("AuditLog.EntryScope", "EntryId", "AuditLog.Entries");
            AddColumn("AuditLog.Entries", "InitiatorType", c => c.String());
            AddColumn("AuditLog.Entries", "InitiatorId", c => c.String());
            AddColumn("AuditLog.Entries", "Operation", c => c.String());
            AddColumn("AuditLog.Entries", "StartTime", c => c.DateTime(nullable: false));
            AddColumn("AuditLog.Entries", "VersionTime", c => c.DateTime(nullable: false));
            AddColumn("AuditLog.EntryScope", "EntryVersion", c => c.Int(nullable: false));
            AddColumn("AuditLog.EntryScope", "EntityType", c => c.String());
            AddColumn("AuditLog.EntryScope", "EntityId", c => c.String());
            // EntityVersion is nullable while EntryVersion is not, because a scope row always
            // belongs to some entry version but its entity may carry no version of its own.
            AddColumn("AuditLog.EntryScope", "EntityVersion", c => c.Int());
            AddColumn("AuditLog.EntryScope", "EntityState", c => c.String());
            AddColumn("AuditLog.EntryScope", "CreatedDate", c => c.DateTime(nullable: false));
            AddColumn("AuditLog.EntryScope", "CreatedBy", c => c.String());
            AddColumn("AuditLog.EntryScope", "UpdatedDate", c => c.DateTime());
            AddColumn("AuditLog.EntryScope", "UpdatedBy", c => c.String());
            // From here on, deleting an Entries row deletes its EntryScope rows with it.
            AddForeignKey("AuditLog.EntryScope", "EntryId", "AuditLog.Entries", "Id", cascadeDelete: true);
            // The old Entries columns are dropped only after the new ones exist and the key is
            // back.
            DropColumn("AuditLog.Entries", "Datasource");
            DropColumn("AuditLog.Entries", "UserName");
            DropColumn("AuditLog.Entries", "Action");
            DropColumn("AuditLog.Entries", "Time");
            DropColumn("AuditLog.Entries", "BeginTime");
            // TR_Entries_IU copies Entries rows with SELECT *, so EntriesHistory takes the same
            // column changes in the same order.
            AddColumn("AuditLog.EntriesHistory", "InitiatorType", c => c.String());
            AddColumn("AuditLog.EntriesHistory", "InitiatorId", c => c.String());
            AddColumn("AuditLog.EntriesHistory", "Operation", c => c.String());
            AddColumn("AuditLog.EntriesHistory", "StartTime", c => c.DateTime(nullable: false));
            AddColumn("AuditLog.EntriesHistory", "VersionTime", c => c.DateTime(nullable: false));
            DropColumn("AuditLog.EntriesHistory", "Datasource");
            DropColumn("AuditLog.EntriesHistory", "UserName");
            DropColumn("AuditLog.EntriesHistory", "Action");
            DropColumn("AuditLog.EntriesHistory", "Time");
            DropColumn("AuditLog.EntriesHistory", "BeginTime");
            // The values in the old EntryScope columns are not copied into the new entity columns,
            // so the nullable new columns start as null on existing rows.
            DropColumn("AuditLog.EntryScope", "UserName");
            DropColumn("AuditLog.EntryScope", "Domain");
            DropColumn("AuditLog.EntryScope", "SovdDomain");
            DropColumn("AuditLog.EntryScope", "DomainVersion");
            DropColumn("AuditLog.EntryScope", "Table");
            DropColumn("AuditLog.EntryScope", "VersionSource");
            DropColumn("AuditLog.EntryScope", "Version");
            DropColumn("AuditLog.EntryScope", "CreatedTime");
            DropColumn("AuditLog.EntryScope", "ReferenceDomain");
            DropColumn("AuditLog.EntryScope", "ReferenceDomainVersion");
        }
        
        public override void Down()
        {
            // Down restores the old columns first, with their former non-Unicode, length-limited
            // types, and with Domain required again.
            AddColumn("AuditLog.EntryScope", "ReferenceDomainVersion", c => c.Int());
            AddColumn("AuditLog.EntryScope", "ReferenceDomain", c => c.String(maxLength: 30, unicode: false));
            AddColumn("AuditLog.EntryScope", "CreatedTime", c => c.DateTime(nullable: false));
            AddColumn("AuditLog.EntryScope", "Version", c => c.Int(nullable: false));
            AddColumn("AuditLog.EntryScope", "VersionSource", c => c.String(maxLength: 30, unicode: false));
            AddColumn("AuditLog.EntryScope", "Table", c => c.String(maxLength: 30, unicode: false));
            AddColumn("AuditLog.EntryScope", "DomainVersion", c => c.Int());
            AddColumn("AuditLog.EntryScope", "SovdDomain", c => c.String(maxLength: 30, unicode: false));
            AddColumn("AuditLog.EntryScope", "Domain", c => c.String(nullable: false, maxLength: 30, unicode: false));
            AddColumn("AuditLog.EntryScope", "UserName", c => c.String(maxLength: 95, unicode: false));
            AddColumn("AuditLog.Entries", "BeginTime", c => c.DateTime(nullable: false));
            AddColumn("AuditLog.Entries", "Time", c => c.DateTime(nullable: false));
            AddColumn("AuditLog.Entries", "Action", c => c.String(nullable: false, maxLength: 255, unicode: false));
            AddColumn("AuditLog.Entries", "UserName", c => c.String(maxLength: 95, unicode: false));
            AddColumn("AuditLog.Entries", "Datasource", c => c.String(nullable: false, maxLength: 95, unicode: false));
            // The cascading key goes before any column changes. It is restored at the end without
            // cascadeDelete, so the key then refuses to delete an entry that still has scope rows
            // instead of removing them.
            DropForeignKey("AuditLog.EntryScope", "EntryId", "AuditLog.Entries");
            DropColumn("AuditLog.EntryScope", "UpdatedBy");
            DropColumn("AuditLog.EntryScope", "UpdatedDate");
            DropColumn("AuditLog.EntryScope", "CreatedBy");
            DropColumn("AuditLog.EntryScope", "CreatedDate");
            DropColumn("AuditLog.EntryScope", "EntityState");
            DropColumn("AuditLog.EntryScope", "EntityVersion");
            DropColumn("AuditLog.EntryScope", "EntityId");
            DropColumn("AuditLog.EntryScope", "EntityType");
            DropColumn("AuditLog.EntryScope", "EntryVersion");
            DropColumn("AuditLog.Entries", "VersionTime");
            DropColumn("AuditLog.Entries", "StartTime");
            DropColumn("AuditLog.Entries", "Operation");
            DropColumn("AuditLog.Entries", "InitiatorId");
            DropColumn("AuditLog.Entries", "InitiatorType");
            // EntriesHistory is put back only after Entries, the same pairing Up uses, so both
            // tables end with matching columns.
            AddColumn("AuditLog.EntriesHistory", "BeginTime", c => c.DateTime(nullable: false));
            AddColumn("AuditLog.EntriesHistory", "Time", c => c.DateTime(nullable: false));
            AddColumn("AuditLog.EntriesHistory", "Action", c => c.String(nullable: false, maxLength: 255, unicode: false));
            AddColumn("AuditLog.EntriesHistory", "UserName", c => c.String(maxLength: 95, unicode: false));
            AddColumn("AuditLog.EntriesHistory", "Datasource", c => c.String(nullable: false, maxLength: 95, unicode: false));
            DropColumn("AuditLog.EntriesHistory", "VersionTime");
            DropColumn("AuditLog.EntriesHistory", "StartTime");
            DropColumn("AuditLog.EntriesHistory", "Operation");
            DropColumn("AuditLog.EntriesHistory", "InitiatorId");
            DropColumn("AuditLog.EntriesHistory", "InitiatorType");
            AddForeignKey("AuditLog.EntryScope", "EntryId", "AuditLog.Entries");
        }
    }
}
