namespace RalvoRix.Db.Migrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    /// <summary>
    /// Runs migrations for NorviViaDbContext from the default Migrations folder.
    /// </summary>
    public sealed class Configuration : DbMigrationsConfiguration<NorviViaDbContext>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Configuration()
        {
            // Schema changes apply only through explicit migration classes; model changes without
            // one are not applied.
            AutomaticMigrationsEnabled = false;
        }

        /// <summary>
        /// Seed method
        /// </summary>
        /// <param name="context">NorviViaDbContext</param>
        protected override void Seed(NorviViaDbContext context)
        {
            //  This method will be called after migrating to the latest version.
        }
    }
}
