namespace RalvoRix.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class RemoveEncryptionType : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RemoveEncryptionType));
        
        string IMigrationMetadata.Id
        {
            get { return "201604181242125_RemoveEncryptionType"; }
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
            DropColumn("Indicator.SettingsNetworkWlans", "encryptionType");
        }
        
        public override void Down()
        {
            AddColumn("Indicator.SettingsNetworkWlans", "encryptionType", c => c.String());
        }
    }
}
