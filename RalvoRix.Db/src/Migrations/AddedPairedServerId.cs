namespace RalvoRix.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class AddedPairedServerId : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddedPairedServerId));
        
        string IMigrationMetadata.Id
        {
            get { return "201611181232317_AddedPairedServerId"; }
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
            AddColumn("Indicator.Heartbeats", "PairedServerId", c => c.String());
            AddColumn("Indicator.Indicators", "PairingStatus", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Indicator.Indicators", "PairingStatus");
            DropColumn("Indicator.Heartbeats", "PairedServerId");
        }
    }
}
