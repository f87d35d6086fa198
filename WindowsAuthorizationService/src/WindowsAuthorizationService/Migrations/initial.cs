/*
 * Creates the first schema: a Users.Users table and a Users.UserHistories table in the Users
 * schema. Down drops both tables again.
 */
namespace WindowsAuthorizationService.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class initial : DbMigration
    {
        public override void Up()
        {
            // Type is stored as an int, so a UserType value is kept as its number. For example,
            // Terminated is stored as -1 and SuperAdmin as 3. Id is a non-Unicode string of up to
            // 128 characters and is the primary key.
            CreateTable(
                "Users.Users",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 128, unicode: false),
                        Created = c.DateTime(nullable: false),
                        Domain = c.String(unicode: false),
                        Name = c.String(unicode: false),
                        Type = c.Int(nullable: false),
                        LatestHistoryEntryId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Each history row keeps the user's domain and name along with PreviousType and
            // NewType. This migration gives UpdatedByUserId no length limit and no foreign key.
            // UserReferenceIntoHistory adds both.
            CreateTable(
                "Users.UserHistories",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 128, unicode: false),
                        Created = c.DateTime(nullable: false),
                        Domain = c.String(unicode: false),
                        Name = c.String(unicode: false),
                        Updated = c.DateTime(nullable: false),
                        UpdatedByUserId = c.String(unicode: false),
                        NewType = c.Int(nullable: false),
                        PreviousType = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            // Tables are dropped in the reverse order of their creation.
            DropTable("Users.UserHistories");
            DropTable("Users.Users");
        }
    }
}
