/*
 * Builds the first schema of the measurement store: Up creates seven tables under the Measurement
 * schema and Down removes them. LibraryItems is the only table tied to another by a foreign key,
 * to Instruments. The other tables share column names such as DbName, SessionId and InstrId, but
 * the database does not check that those values match. Down undoes Up in the opposite order, so
 * the constraint goes before the tables it joins.
 */
namespace MeasurementService.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class InitialDatabaseCreation : DbMigration
    {
        /// <summary>
        /// Each string key column is required and capped at 128 characters, while free-text columns
        /// such as Name are unbounded and nullable.
        /// </summary>
        public override void Up()
        {
            // Int columns declared without nullable: false, such as NumTrueXYT, accept null,
            // whereas every row must supply NumTrueXY and NumTrueR.
            CreateTable(
                "Measurement.Databases",
                c => new
                    {
                        DbName = c.String(nullable: false, maxLength: 128),
                        NumTrueXY = c.Int(nullable: false),
                        Name = c.String(),
                        NumTrueR = c.Int(nullable: false),
                        CreatedAt = c.DateTime(nullable: false),
                        Version = c.String(),
                        LastUpdatedAt = c.DateTime(),
                        ChecksumMd5 = c.String(),
                        NumTrueXYT = c.Int(),
                    })
                .PrimaryKey(t => t.DbName);
            
            CreateTable(
                "Measurement.Instruments",
                c => new
                    {
                        InstrId = c.String(nullable: false, maxLength: 128),
                        Type = c.Int(nullable: false),
                        Status = c.Int(nullable: false),
                        FacePos = c.Int(nullable: false),
                        DbName = c.String(),
                        CoordSys = c.Int(nullable: false),
                        Name = c.String(),
                        MeasurementMode = c.Int(nullable: false),
                        Frame = c.Int(),
                        PhotoMode = c.String(),
                        TargetName = c.String(),
                        PrismHeight = c.Double(),
                        Color = c.String(),
                        Usage = c.Boolean(nullable: false),
                        GeoSystem = c.String(),
                        X = c.Double(),
                        Y = c.Double(),
                        Z = c.Double(),
                        Ellipsoid = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.InstrId);
            
            // The key is the pair InstrId and RemoteId, so one instrument can own many items but
            // each RemoteId only once. For example, rows (A,1) and (A,2) can coexist, while a
            // second (A,1) is rejected. Cascade delete removes both rows when instrument A is
            // deleted, and the index on InstrId serves lookups of an instrument's items.
            CreateTable(
                "Measurement.LibraryItems",
                c => new
                    {
                        InstrId = c.String(nullable: false, maxLength: 128),
                        RemoteId = c.Int(nullable: false),
                        Depth = c.Int(nullable: false),
                        Lat = c.Double(nullable: false),
                        Name = c.String(),
                        Lon = c.Double(nullable: false),
                        Location = c.String(),
                        Level = c.Int(nullable: false),
                        Alt = c.Double(nullable: false),
                        LeftId = c.String(),
                        Revision = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.InstrId, t.RemoteId })
                .ForeignKey("Measurement.Instruments", t => t.InstrId, cascadeDelete: true)
                .Index(t => t.InstrId);
            
            // Id is an identity column, so the database assigns it on insert. DbName, LibraryId
            // and Color are capped at 128 characters but stay nullable.
            CreateTable(
                "Measurement.Measurements",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        SessionId = c.String(),
                        Name = c.String(),
                        ParentType = c.Int(),
                        PrismHeight = c.Double(),
                        DbName = c.String(maxLength: 128),
                        LibraryId = c.String(maxLength: 128),
                        MeasurementType = c.Int(),
                        Color = c.String(maxLength: 128),
                        Frame = c.Int(),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "Measurement.Sessions",
                c => new
                    {
                        SessionId = c.String(nullable: false, maxLength: 128),
                        ParentType = c.Int(nullable: false),
                        Count = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SessionId);
            
            // Every column is part of the key, so a row only records that the four values belong
            // together, and inserting the same combination twice fails.
            CreateTable(
                "Measurement.SessionLibraries",
                c => new
                    {
                        InstrId = c.String(nullable: false, maxLength: 128),
                        SessionId = c.String(nullable: false, maxLength: 128),
                        ParentType = c.Int(nullable: false),
                        LibraryId = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => new { t.InstrId, t.SessionId, t.ParentType, t.LibraryId });
            
            // This table has the same shape as SessionLibraries, with an integer FeatureId in
            // place of LibraryId.
            CreateTable(
                "Measurement.SessionFeatures",
                c => new
                    {
                        InstrId = c.String(nullable: false, maxLength: 128),
                        SessionId = c.String(nullable: false, maxLength: 128),
                        ParentType = c.Int(nullable: false),
                        FeatureId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.InstrId, t.SessionId, t.ParentType, t.FeatureId });
            
        }
        
        /// <summary>
        /// Drops the foreign key and its index first, then the tables in reverse creation order, so
        /// LibraryItems is gone before Instruments. All rows in these tables are lost.
        /// </summary>
        public override void Down()
        {
            DropForeignKey("Measurement.LibraryItems", "InstrId", "Measurement.Instruments");
            DropIndex("Measurement.LibraryItems", new[] { "InstrId" });
            DropTable("Measurement.SessionFeatures");
            DropTable("Measurement.SessionLibraries");
            DropTable("Measurement.Sessions");
            DropTable("Measurement.Measurements");
            DropTable("Measurement.LibraryItems");
            DropTable("Measurement.Instruments");
            DropTable("Measurement.Databases");
        }
    }
}
