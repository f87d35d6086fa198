namespace RalvoRix.Db.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class RemovedFileTable : DbMigration
    {
        public override void Up()
        {
            DropTable("Indicator.Files");
        }
        
        /// <summary>
        /// Down recreates only the Id and Name columns with an identity key. Rows dropped by Up do
        /// not come back.
        /// </summary>
        public override void Down()
        {
            CreateTable(
                "Indicator.Files",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                    })
                .PrimaryKey(t => t.Id);
        }
    }
}
