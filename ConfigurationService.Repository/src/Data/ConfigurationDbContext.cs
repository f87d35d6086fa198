/*
 * Entity Framework context for the configuration table, using the connection string named
 * DatabaseConnectionString and the Configuration schema.
 */
namespace ConfigurationService.Repository.Data
{
    using log4net;
    using System.Configuration;
    using System.Data.Entity;

    public class ConfigurationDbContext : DbContext
    {
        public ConfigurationDbContext() : base("DatabaseConnectionString")
        {            
            // A missing LogDbQueries setting counts as false; any text other than true or false
            // makes bool.Parse throw and fails construction.
            var logDbQueries = bool.Parse(ConfigurationManager.AppSettings["LogDbQueries"] ?? bool.FalseString);
            Database.CommandTimeout = 180;
            if (logDbQueries)
            {
                Database.Log = (msg) => LogManager.GetLogger(GetType()).Debug(msg);
            }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema("Configuration");
        }

        public DbSet<Properties> Properties { get; set; }
    }
}
