namespace RalvoRix.Db.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class AddIndicatorLibrary : DbMigration
    {
        public override void Up()
        {
            // IndicatorId is optional, so a library may belong to no indicator. Because this is a
            // foreign key without cascade, an indicator cannot be deleted while libraries still
            // refer to it.
            CreateTable(
                "Indicator.IndicatorLibraries",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        IndicatorId = c.String(maxLength: 128),
                        ModelName = c.String(),
                        MinimumFirmwareVersion = c.Int(nullable: false),
                        MaximumFirmwareVersion = c.Int(nullable: false),
                        CreatedUtcTimestamp = c.DateTime(),
                        ModifiedUtcTimestamp = c.DateTime(nullable: false),
                        CreatedBy = c.String(),
                        CreatedDeviceUtcTimestamp = c.DateTime(),
                        UpdatedBy = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("Indicator.Indicators", t => t.IndicatorId)
                .Index(t => t.IndicatorId);
        }
        
        public override void Down()
        {
            // Undoes Up in reverse order: the constraint first, then the index, then the table.
            DropForeignKey("Indicator.IndicatorLibraries", "IndicatorId", "Indicator.Indicators");
            DropIndex("Indicator.IndicatorLibraries", new[] { "IndicatorId" });
            DropTable("Indicator.IndicatorLibraries");
        }
    }
}
