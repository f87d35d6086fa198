/*
 * Replaces the single Date column on Indicator.Firmwares with created and updated audit columns,
 * carrying existing dates into CreatedDate, and Down restores Date.
 */
namespace RalvoRix.Db.MasterMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class FirmwareAsBaseModel : DbMigration
    {
        public override void Up()
        {
            // CreatedDate is added as non-nullable before any values are copied into it, so the
            // UPDATE below must run before Date is dropped.
            AddColumn("Indicator.Firmwares", "CreatedDate", c => c.DateTime(nullable: false));
            AddColumn("Indicator.Firmwares", "CreatedBy", c => c.String());
            AddColumn("Indicator.Firmwares", "UpdatedDate", c => c.DateTime());
            AddColumn("Indicator.Firmwares", "UpdatedBy", c => c.String());
            // Date values are copied into CreatedDate before Date is dropped.
            Sql("UPDATE [Indicator].[Firmwares] SET [CreatedDate] = [Date]");
            DropColumn("Indicator.Firmwares", "Date");
        }
        
        public override void Down()
        {
            // Date returns without its old values, because nothing copies CreatedDate back into it
            // before CreatedDate is dropped.
            AddColumn("Indicator.Firmwares", "Date", c => c.DateTime(nullable: false, name: "date"));
            DropColumn("Indicator.Firmwares", "UpdatedBy");
            DropColumn("Indicator.Firmwares", "UpdatedDate");
            DropColumn("Indicator.Firmwares", "CreatedBy");
            DropColumn("Indicator.Firmwares", "CreatedDate");
        }
    }
}
