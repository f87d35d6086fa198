namespace RalvoRix.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class AddedIsSystemCommand : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddedIsSystemCommand));
        
        string IMigrationMetadata.Id
        {
            get { return "201604261151524_AddedIsSystemCommand"; }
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
            AddColumn("Indicator.IndicatorCommands", "IsSystemCommand", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Indicator.IndicatorCommands", "IsSystemCommand");
        }
    }
}
