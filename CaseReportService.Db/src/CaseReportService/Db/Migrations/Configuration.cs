/*
 * Migrations setup for the case report context. Automatic migrations are off, so schema changes
 * need explicit migration classes, and seeding adds nothing.
 */
using CaseReportService.Db.Data;
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace CaseReportService.Db.Migrations
{
    public sealed class Configuration : DbMigrationsConfiguration<CaseReportDbContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(CaseReportDbContext context)
        {
        }
    }
}
