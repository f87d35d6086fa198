/*
 * Adds an Indicator.Files table of identity-keyed file paths and a non-nullable Date column on
 * Indicator.Firmwares, and Down drops both in reverse order.
 */
namespace RalvoRix.Db.MasterMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class FirmwareDateAndFiles : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "Indicator.Files",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        FilePath = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            // FirmwareAsBaseModel copies this column into CreatedDate and then drops it.
            AddColumn("Indicator.Firmwares", "Date", c => c.DateTime(nullable: false, name: "date"));
        }
        
        public override void Down()
        {
            DropColumn("Indicator.Firmwares", "Date");
            DropTable("Indicator.Files");
        }
    }
}
