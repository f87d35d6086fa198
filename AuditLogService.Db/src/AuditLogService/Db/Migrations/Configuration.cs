/*
 * Entity Framework migrations setup for AuditLogDbContext: schema changes need explicit
 * migrations, and seeding adds no data.
 */
using System.Data.Entity.Migrations;
using AuditLogService.Db.Data;


namespace AuditLogService.Db.Migrations
{
    public sealed class Configuration : DbMigrationsConfiguration<AuditLogDbContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(AuditLogDbContext context)
        {
        }
    }
}
