/*
 * Reshapes the CaseReport tables. Items get a type and a value in place of a path and content.
 * Reports gain state, tag, audit fields and an update count, and lose their case id, name,
 * timestamps, user and note. Up drops the key between items and reports, changes columns and adds
 * the key back with cascading delete. Down undoes the columns and re-adds the key. Dropped columns
 * lose their data, so Down restores them empty.
 */
namespace CaseReportService.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CurrentModel : DbMigration
    {
        public override void Up()
        {
            // The key spans CaseReportId and CaseReportVersion, so each item belongs to one
            // version of a report.
            DropForeignKey("CaseReport.CaseReportItems", new[] { "CaseReportId", "CaseReportVersion" }, "CaseReport.CaseReports");
            AddColumn("CaseReport.CaseReportItems", "ItemType", c => c.Int(nullable: false));
            AddColumn("CaseReport.CaseReportItems", "ItemValue", c => c.String());
            AddColumn("CaseReport.CaseReports", "State", c => c.Int(nullable: false));
            AddColumn("CaseReport.CaseReports", "Tag", c => c.String());
            AddColumn("CaseReport.CaseReports", "CreatedDate", c => c.DateTime(nullable: false));
            AddColumn("CaseReport.CaseReports", "CreatedBy", c => c.String());
            AddColumn("CaseReport.CaseReports", "UpdatedDate", c => c.DateTime());
            AddColumn("CaseReport.CaseReports", "UpdatedBy", c => c.String());
            AddColumn("CaseReport.CaseReports", "UpdateCount", c => c.Int());
            // The key is re-added against Id and Version of CaseReports, and deleting a report
            // version now removes its items.
            AddForeignKey("CaseReport.CaseReportItems", new[] { "CaseReportId", "CaseReportVersion" }, "CaseReport.CaseReports", new[] { "Id", "Version" }, cascadeDelete: true);
            DropColumn("CaseReport.CaseReportItems", "Path");
            DropColumn("CaseReport.CaseReportItems", "Content");
            // No value is copied before its column is dropped, so CaseId, Name and the rest are
            // gone after Up.
            DropColumn("CaseReport.CaseReports", "CaseId");
            DropColumn("CaseReport.CaseReports", "Name");
            DropColumn("CaseReport.CaseReports", "Created");
            DropColumn("CaseReport.CaseReports", "Modified");
            DropColumn("CaseReport.CaseReports", "User");
            DropColumn("CaseReport.CaseReports", "Timestamp");
            DropColumn("CaseReport.CaseReports", "Note");
        }
        
        public override void Down()
        {
            AddColumn("CaseReport.CaseReports", "Note", c => c.String());
            AddColumn("CaseReport.CaseReports", "Timestamp", c => c.DateTime());
            AddColumn("CaseReport.CaseReports", "User", c => c.String());
            AddColumn("CaseReport.CaseReports", "Modified", c => c.DateTime(nullable: false));
            AddColumn("CaseReport.CaseReports", "Created", c => c.DateTime(nullable: false));
            AddColumn("CaseReport.CaseReports", "Name", c => c.String());
            AddColumn("CaseReport.CaseReports", "CaseId", c => c.Int(nullable: false));
            AddColumn("CaseReport.CaseReportItems", "Content", c => c.String());
            AddColumn("CaseReport.CaseReportItems", "Path", c => c.Int(nullable: false));
            // The key is dropped before the new columns go, and it is put back last.
            DropForeignKey("CaseReport.CaseReportItems", new[] { "CaseReportId", "CaseReportVersion" }, "CaseReport.CaseReports");
            DropColumn("CaseReport.CaseReports", "UpdateCount");
            DropColumn("CaseReport.CaseReports", "UpdatedBy");
            DropColumn("CaseReport.CaseReports", "UpdatedDate");
            DropColumn("CaseReport.CaseReports", "CreatedBy");
            DropColumn("CaseReport.CaseReports", "CreatedDate");
            DropColumn("CaseReport.CaseReports", "Tag");
            DropColumn("CaseReport.CaseReports", "State");
            DropColumn("CaseReport.CaseReportItems", "ItemValue");
            DropColumn("CaseReport.CaseReportItems", "ItemType");
            // The principal columns are left to EF's default, the primary key of CaseReports, and
            // cascading delete is kept.
            AddForeignKey("CaseReport.CaseReportItems", new[] { "CaseReportId", "CaseReportVersion" }, "CaseReport.CaseReports", cascadeDelete: true);
        }
    }
}
