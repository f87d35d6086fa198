namespace RalvoRix.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class RemoveUserGuid : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RemoveUserGuid));
        
        string IMigrationMetadata.Id
        {
            get { return "201604181217096_RemoveUserGuid"; }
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
            DropColumn("Indicator.Settings", "user_guid");
        }
        
        public override void Down()
        {
            AddColumn("Indicator.Settings", "user_guid", c => c.String());
        }
    }
}
