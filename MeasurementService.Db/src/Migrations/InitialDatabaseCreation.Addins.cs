/*
 * Entity Framework 6 migration step that creates, in Up, three tables for addins, addin
 * configuration parameters and received measurements, and drops them again in Down. Each table has
 * an auto-incrementing integer Id as its primary key, and string columns are non-Unicode with no
 * length given.
 */
namespace MeasurementService.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class InitialDatabaseCreation : DbMigration
    {
        public override void Up()
        {
            // AddinId is a plain integer column with no foreign key or index to dbo.Addin, so the
            // database does not enforce that link.
            CreateTable(
                "dbo.AddinConfigurationParameter",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        AddinId = c.Int(nullable: false),
                        Key = c.String(unicode: false),
                        KeyDisplay = c.String(unicode: false),
                        Value = c.String(unicode: false),
                        ValueDisplay = c.String(unicode: false),
                        SerializationHint = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.Addin",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        AssemblyName = c.String(unicode: false),
                        TypeName = c.String(unicode: false),
                        PluginId = c.String(unicode: false),
                        Ordinal = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // ReceiveDate keeps its UTC offset and seven fractional-second digits, while
            // RawMeasurementData is nullable binary.
            CreateTable(
                "dbo.MeasurementReceiver",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        RawMeasurementData = c.Binary(),
                        ReceiveDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Source = c.Int(nullable: false),
                        CorrelationStatus = c.String(unicode: false),
                        TeltevexMotorDataSource = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);            
        }
        
        /// <summary>
        /// Drops exactly the three tables Up creates, discarding any rows stored in them.
        /// </summary>
        public override void Down()
        {
            DropTable("dbo.MeasurementReceiver");            
            DropTable("dbo.Addin");
            DropTable("dbo.AddinConfigurationParameter");
        }
    }
}
