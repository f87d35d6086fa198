namespace RalvoRix.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class AddOemSerialNumber : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddOemSerialNumber));
        
        string IMigrationMetadata.Id
        {
            get { return "201809140812106_AddOemSerialNumber"; }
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
            AddColumn("Indicator.Heartbeats", "OemSerialNumber", c => c.String());
            AddColumn("Indicator.Indicators", "OemSerialNumber", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("Indicator.Indicators", "OemSerialNumber");
            DropColumn("Indicator.Heartbeats", "OemSerialNumber");
        }
    }
}
