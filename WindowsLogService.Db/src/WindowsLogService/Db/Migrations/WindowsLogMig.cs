namespace WindowsLogService.Db.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class WindowsLogMig : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(WindowsLogMig));

        string IMigrationMetadata.Id
        {
            get { return "201908051146024_WindowsLogMig"; }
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
            CreateTable(
                "WindowsLog.WindowsLogs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        AccountName = c.String(),
                        EventType = c.String(),
                        EventTime = c.String(),
                        DomainName = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("WindowsLog.WindowsLogs");
        }
    }
}
