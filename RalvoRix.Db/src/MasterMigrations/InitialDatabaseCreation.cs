/*
 * Creates the Indicator.Firmwares table with a generated Id key and a unique OrderIndex on Order,
 * and Down removes both.
 */
namespace RalvoRix.Db.MasterMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class InitialDatabaseCreation : DbMigration
    {
        public override void Up()
        {
            // Because the index is unique, no two firmware rows may share an Order value, so
            // inserting a duplicate Order fails.
            CreateTable(
                "Indicator.Firmwares",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false),
                        Order = c.Int(nullable: false),
                        Type = c.String(),
                        Board_Id = c.Int(),
                        Description = c.String(nullable: false),
                        Version = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.Order, unique: true, name: "OrderIndex");
        }
        
        public override void Down()
        {
            // The index is dropped by its explicit name before the table is removed.
            DropIndex("Indicator.Firmwares", "OrderIndex");
            DropTable("Indicator.Firmwares");
        }
    }
}
