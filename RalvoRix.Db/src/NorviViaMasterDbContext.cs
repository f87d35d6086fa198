/*
 * Entity Framework context for firmware, files and factory calibrations, sharing the device
 * context's default Indicator schema. Passing logDbQueries as true sends each generated SQL
 * statement to log4net at Debug level.
 */
using System.Data.Entity ;
using RalvoRix.Db.Data ;

namespace RalvoRix.Db {
	public class NorviViaMasterDbContext : DbContext {

		public NorviViaMasterDbContext() {}

		public NorviViaMasterDbContext(string connectionString, bool logDbQueries) : base(connectionString)
		{
			if (logDbQueries) {
				Database.Log = msg => {
					log4net.LogManager.GetLogger(GetType()).Debug(msg);
				} ;
			}
		}

		public DbSet<Firmware> Firmwares { get; set; }
		public DbSet<File> Files { get; set; }
		public DbSet<FactoryCalibration> FactoryCalibrations { get; set; }

		protected override void OnModelCreating(DbModelBuilder modelBuilder) {
			modelBuilder.HasDefaultSchema("Indicator") ;
			base.OnModelCreating(modelBuilder) ;
		} 
	}
}
