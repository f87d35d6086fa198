/*
 * Migration that creates and drops the Configuration.Properties table behind the configuration
 * context.
 */
using System;
using System.Data.Entity.Migrations;
    
namespace ConfigurationService.Repository.Migrations
{
    public partial class Create_Configuration_table : DbMigration
    {
        public override void Up()
        {
            // The key is a database-generated Guid. Realm, Name and Value are nullable strings
            // with no index or unique constraint. A Realm/Name pair is therefore kept to one row
            // only by the repository's lookup before insert.
            CreateTable(
                "Configuration.Properties",
                c => new
                    {
                        Id = c.Guid(nullable: false, identity: true),
                        Realm = c.String(),
                        Name = c.String(),
                        Value = c.String(),
                        CreatedDate = c.DateTime(nullable: false),
                        Updated = c.DateTime(nullable: false),
                        UpdateCount = c.Int(),
                        CreatedBy = c.String(),
                        UpdatedBy = c.String(),
                        UpdatedDate = c.DateTime(),
                    })
                .PrimaryKey(t => t.Id);
        }
        
        public override void Down()
        {
            DropTable("Configuration.Properties");
        }
    }
}
