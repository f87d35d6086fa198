namespace RalvoRix.Db.MasterMigrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    internal sealed class Configuration : DbMigrationsConfiguration<NorviViaMasterDbContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
            // These migrations live outside the default Migrations folder, which holds the
            // per-site database's migrations.
            MigrationsDirectory = @"MasterMigrations";
        }

        protected override void Seed(NorviViaMasterDbContext context)
        {
            //  This method will be called after migrating to the latest version.
        }
    }
}
