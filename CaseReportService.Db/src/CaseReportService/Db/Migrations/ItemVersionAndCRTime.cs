namespace CaseReportService.Db.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class ItemVersionAndCRTime : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ItemVersionAndCRTime));

        string IMigrationMetadata.Id
        {
            get { return "201908221141133_ItemVersionAndCRTime"; }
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
            AddColumn("CaseReport.CaseReportItems", "Version", c => c.Int());
            AlterColumn("CaseReport.CaseReports", "Time", c => c.String());
        }
        
        public override void Down()
        {
            AlterColumn("CaseReport.CaseReports", "Time", c => c.DateTime(nullable: false));
            DropColumn("CaseReport.CaseReportItems", "Version");
        }
    }
}
