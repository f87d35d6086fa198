/*
 * Adds Measurement.MemberMeasurements, a table of per-feature measurement details stored under an
 * instrument and session, and drops it on rollback. It has no foreign keys.
 */
namespace MeasurementService.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class MemberMeasurement : DbMigration
    {
        public override void Up()
        {
            // The key is only InstrId plus SessionId, so each instrument and session pair holds at
            // most one row. A second row for the same pair with a different FeatureId or ID is
            // rejected.
            CreateTable(
                "Measurement.MemberMeasurements",
                c => new
                    {
                        InstrId = c.String(nullable: false, maxLength: 128),
                        SessionId = c.String(nullable: false, maxLength: 128),
                        ParentType = c.Int(nullable: false),
                        FeatureId = c.Int(nullable: false),
                        ID = c.Int(nullable: false),
                        Name = c.String(),
                        Height = c.Double(nullable: false),
                        PhotoMode = c.String(),
                        Azimuth = c.Double(nullable: false),
                        Usage = c.Boolean(nullable: false),
                        Color = c.String(),
                        Db = c.String(),
                        GeoSystem = c.String(),
                        Ellipsoid = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.InstrId, t.SessionId });
            
        }
        
        /// <summary>
        /// Dropping the table discards every row it holds.
        /// </summary>
        public override void Down()
        {
            DropTable("Measurement.MemberMeasurements");
        }
    }
}
