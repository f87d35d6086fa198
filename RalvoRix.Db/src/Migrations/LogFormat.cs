namespace RalvoRix.Db.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class LogFormat : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(LogFormat));
        
        string IMigrationMetadata.Id
        {
            get { return "201512190904175_LogFormat"; }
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
            AddColumn("Indicator.LogEntries", "Timestamp", c => c.DateTime(nullable: false));
            AddColumn("Indicator.LogEntries", "UserId", c => c.String());
            AddColumn("Indicator.LogEntries", "Message", c => c.String());
            DropColumn("Indicator.LogEntries", "Entry");
        }
        
        public override void Down()
        {
            AddColumn("Indicator.LogEntries", "Entry", c => c.String());
            DropColumn("Indicator.LogEntries", "Message");
            DropColumn("Indicator.LogEntries", "UserId");
            DropColumn("Indicator.LogEntries", "Timestamp");
        }
    }
}
