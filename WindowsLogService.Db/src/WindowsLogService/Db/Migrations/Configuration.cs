namespace WindowsLogService.Db.Migrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    
    internal sealed class Configuration : DbMigrationsConfiguration<WindowsLogServiceDbContext>
    {
        public Configuration()
        {
            // Model changes reach the database only through explicit migrations, never
            // automatically.
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(WindowsLogServiceDbContext context)
        {
            // This method will be called after migrating to the latest version.
        }
    }
}
