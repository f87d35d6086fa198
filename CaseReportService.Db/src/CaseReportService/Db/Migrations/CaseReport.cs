/*
 * Creates two tables in the CaseReport schema: versioned case reports and their ordered items,
 * linked by a composite foreign key. Up builds the schema; Down drops the key and indexes before
 * the tables.
 */
namespace CaseReportService.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CaseReport : DbMigration
    {
        public override void Up()
        {
            // Items are keyed by report Id, report version and Order, so Order must be unique
            // within one report version; deleting that report version cascades to its items.
            CreateTable(
                "CaseReport.CaseReportItems",
                c => new
                    {
                        CaseReportId = c.String(nullable: false, maxLength: 128),
                        CaseReportVersion = c.Int(nullable: false),
                        Order = c.Int(nullable: false),
                        Path = c.Int(nullable: false),
                        Content = c.String(),
                    })
                .PrimaryKey(t => new { t.CaseReportId, t.CaseReportVersion, t.Order })
                .ForeignKey("CaseReport.CaseReports", t => new { t.CaseReportId, t.CaseReportVersion }, cascadeDelete: true)
                .Index(t => new { t.CaseReportId, t.CaseReportVersion });
            
            // Version is part of the key, so several rows can share one Id; the index on Id alone
            // serves lookups across a report's versions.
            CreateTable(
                "CaseReport.CaseReports",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 128),
                        Version = c.Int(nullable: false),
                        CaseId = c.Int(nullable: false),
                        Name = c.String(),
                        Created = c.DateTime(nullable: false),
                        Modified = c.DateTime(nullable: false),
                        User = c.String(),
                        Timestamp = c.DateTime(),
                        Note = c.String(),
                    })
                .PrimaryKey(t => new { t.Id, t.Version })
                .Index(t => t.Id);
        }
        
        public override void Down()
        {
            // The foreign key goes first, since the reports table it references cannot be dropped
            // while the constraint exists.
            DropForeignKey("CaseReport.CaseReportItems", new[] { "CaseReportId", "CaseReportVersion" }, "CaseReport.CaseReports");
            DropIndex("CaseReport.CaseReports", new[] { "Id" });
            DropIndex("CaseReport.CaseReportItems", new[] { "CaseReportId", "CaseReportVersion" });
            DropTable("CaseReport.CaseReports");
            DropTable("CaseReport.CaseReportItems");
        }
    }
}
