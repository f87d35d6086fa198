/*
 * Entity Framework migration settings for the configuration context.
 */
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace ConfigurationService.Repository.Migrations
{
    using ConfigurationService.Repository.Data;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    public class Configuration : DbMigrationsConfiguration<ConfigurationDbContext>
    {
        public Configuration()
        {
            // With automatic migrations off, the schema changes only through explicit migration
            // classes such as Create_Configuration_table.
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(ConfigurationService.Repository.Data.ConfigurationDbContext context)
        {
            // This method will be called after migrating to the latest version.
        }
    }
}
