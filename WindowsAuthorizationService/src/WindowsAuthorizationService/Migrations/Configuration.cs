/*
 * Sets how Entity Framework applies the schema changes in this namespace to the authorization
 * database.
 */
namespace WindowsAuthorizationService.Migrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    internal sealed class Configuration : DbMigrationsConfiguration<DorriNoAuthorizationContext>
    {
        public Configuration()
        {
            // Schema changes come only from explicit migration classes.
            AutomaticMigrationsEnabled = false;
        }

        /// <summary>
        /// This override adds no seed data.
        /// </summary>
        protected override void Seed(DorriNoAuthorizationContext context)
        {
        }
    }
}
