namespace RalvoRix.Db.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class CommandDebugInfo : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CommandDebugInfo));
        
        string IMigrationMetadata.Id
        {
            get { return "201601261350111_CommandDebugInfo"; }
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
            RenameColumn("Indicator.IndicatorCommands", "StatusInfo", "DebugInfo");
        }
        
        public override void Down()
        {
        }
    }
}
