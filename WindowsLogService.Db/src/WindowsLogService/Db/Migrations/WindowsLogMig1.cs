namespace WindowsLogService.Db.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class WindowsLogMig1 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(WindowsLogMig1));

        string IMigrationMetadata.Id
        {
            get { return "201908051509544_WindowsLogMig1"; }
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
            AlterColumn("WindowsLog.WindowsLogs", "EventTime", c => c.DateTime(nullable: false));
        }
        
        public override void Down()
        {
            AlterColumn("WindowsLog.WindowsLogs", "EventTime", c => c.String());
        }
    }
}
