/*
 * Adds a database link from each history row's UpdatedByUserId to the user row that made the
 * change, and can take it back out.
 */
namespace WindowsAuthorizationService.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UserReferenceIntoHistory : DbMigration
    {
        public override void Up()
        {
            // The length 128 matches the Id key of Users.Users, which the foreign key below points
            // at.
            AlterColumn("Users.UserHistories", "UpdatedByUserId", c => c.String(maxLength: 128, unicode: false));
            CreateIndex("Users.UserHistories", "UpdatedByUserId");
            AddForeignKey("Users.UserHistories", "UpdatedByUserId", "Users.Users", "Id");
        }
        
        public override void Down()
        {
            // Down undoes Up in reverse order: first the key, then the index, then the column
            // length.
            DropForeignKey("Users.UserHistories", "UpdatedByUserId", "Users.Users");
            DropIndex("Users.UserHistories", new[] { "UpdatedByUserId" });
            AlterColumn("Users.UserHistories", "UpdatedByUserId", c => c.String(unicode: false));
        }
    }
}
