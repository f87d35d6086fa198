/*
 * Adds a nullable, unbounded text column for the software release to measurement results. Rollback
 * drops it along with any values stored in it.
 */
using System;
using System.Data.Entity.Migrations;

namespace MeasurementService.Db.Migrations
{
    public partial class MeasurementResultSoftwareRelease : DbMigration
    {
        public override void Up()
        {
            AddColumn("Measurement.MeasurementResults", "SoftwareRelease", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("Measurement.MeasurementResults", "SoftwareRelease");
        }
    }
}
