/*
 * Configures migrations for MeasurementDbContext to run only as explicit, written migrations; the
 * seed step adds no data.
 */
using System.Data.Entity.Migrations;
using MeasurementService.Db.Data;

namespace MeasurementService.Db.Migrations
{
    public sealed class Configuration : DbMigrationsConfiguration<MeasurementDbContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(MeasurementDbContext context)
        {
        }
    }
}
