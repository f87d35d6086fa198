namespace RalvoRix.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Ticket522NewUserPermissions : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Ticket522NewUserPermissions));
        
        string IMigrationMetadata.Id
        {
            get { return "201612071548517_Ticket-522-NewUserPermissions"; }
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
            AddColumn("Indicator.IndicatorUserPrivileges", "remove_measurement", c => c.Boolean());
            AddColumn("Indicator.IndicatorUserPrivileges", "pair_with_server", c => c.Boolean());
        }
        
        public override void Down()
        {
            DropColumn("Indicator.IndicatorUserPrivileges", "pair_with_server");
            DropColumn("Indicator.IndicatorUserPrivileges", "remove_measurement");
        }
    }
}
