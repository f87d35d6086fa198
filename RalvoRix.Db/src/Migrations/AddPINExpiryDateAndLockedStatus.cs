/*
 * Adds a nullable password_expiry_date and a non-nullable account_locked flag to
 * Indicator.IndicatorUsers, and Down drops them in reverse order.
 */
namespace RalvoRix.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddPINExpiryDateAndLockedStatus : DbMigration
    {
        public override void Up()
        {
            AddColumn("Indicator.IndicatorUsers", "password_expiry_date", c => c.DateTime());
            // This column is non-nullable, so every existing user row must receive a value when it
            // is added.
            AddColumn("Indicator.IndicatorUsers", "account_locked", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Indicator.IndicatorUsers", "account_locked");
            DropColumn("Indicator.IndicatorUsers", "password_expiry_date");
        }
    }
}
