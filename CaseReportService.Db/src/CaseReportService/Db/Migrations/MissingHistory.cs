namespace CaseReportService.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    /// <summary>
    /// Stands for the migrations missing from this history: adds CaseReports.Time, which
    /// ItemVersionAndCRTime alters, with the type its Down gives it.
    /// </summary>
    public partial class MissingHistory : DbMigration
    {
        public override void Up()
        {
            AddColumn("CaseReport.CaseReports", "Time", c => c.DateTime(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("CaseReport.CaseReports", "Time");
        }
    }
}
