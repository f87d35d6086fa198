namespace RalvoRix.Db.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Clarification : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Clarification));
        
        string IMigrationMetadata.Id
        {
            get { return "201601251944202_Clarification"; }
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
            RenameColumn("Indicator.DeviceInfoes", "pollTimeSeconds", "heartbeatInterval");
            RenameColumn("Indicator.DeviceInfoes", "osVersion", "softwareVersion");
            RenameColumn("Indicator.Heartbeats", "pollTimeSeconds", "heartbeatInterval");
            RenameColumn("Indicator.Heartbeats", "OsVersion", "SoftwareVersion");
            RenameColumn("Indicator.Heartbeats", "InternalIpAddress", "IpAddress");
            AlterColumn("Indicator.DeviceInfoes", "status", c => c.Int(nullable: false));
            AlterColumn("Indicator.Heartbeats", "Status", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            AlterColumn("Indicator.Heartbeats", "Status", c => c.String());
            AlterColumn("Indicator.DeviceInfoes", "status", c => c.String());
            RenameColumn("Indicator.Heartbeats", "IpAddress", "InternalIpAddress");
            RenameColumn("Indicator.Heartbeats", "SoftwareVersion", "OsVersion");
            RenameColumn("Indicator.Heartbeats", "heartbeatInterval", "pollTimeSeconds");
            RenameColumn("Indicator.DeviceInfoes", "softwareVersion", "osVersion");
            RenameColumn("Indicator.DeviceInfoes", "heartbeatInterval", "pollTimeSeconds");
        }
    }
}
