namespace RalvoRix.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Ticket547RemoveLaserPowerMw : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Ticket547RemoveLaserPowerMw));
        
        string IMigrationMetadata.Id
        {
            get { return "201612091007281_Ticket547RemoveLaserPowerMw"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            DropColumn("Indicator.SettingsInstrumentScans", "laser_power_mw");
        }
        
        public override void Down()
        {
            AddColumn("Indicator.SettingsInstrumentScans", "laser_power_mw", c => c.Double(nullable: false));
        }
    }
}
