/*
 * Adds a required IsLicensed flag to Measurement.LibraryItems, and on rollback removes the column
 * along with its values.
 */
namespace MeasurementService.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class IsLicensed : DbMigration
    {
        public override void Up()
        {
            AddColumn("Measurement.LibraryItems", "IsLicensed", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Measurement.LibraryItems", "IsLicensed");
        }
    }
}
