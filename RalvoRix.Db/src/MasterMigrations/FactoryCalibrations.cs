/*
 * Creates and removes the Indicator.FactoryCalibrations table, where each row holds a long Count
 * linked to an IndicatorId string and keyed by a generated Id.
 */
namespace RalvoRix.Db.MasterMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class FactoryCalibrations : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "Indicator.FactoryCalibrations",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        IndicatorId = c.String(nullable: false, maxLength: 128),
                        Count = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.IndicatorId);
        }
        
        public override void Down()
        {
            // The IndicatorId index is dropped before its table, reversing the order in which Up
            // created them.
            DropIndex("Indicator.FactoryCalibrations", new[] { "IndicatorId" });
            DropTable("Indicator.FactoryCalibrations");
        }
    }
}
