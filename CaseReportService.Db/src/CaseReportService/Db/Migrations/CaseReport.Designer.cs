namespace CaseReportService.Db.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class CaseReport : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new System.Resources.ResourceManager(typeof(CaseReport));
        
        string IMigrationMetadata.Id
        {
            get { return "201704241454158_CaseReport"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
