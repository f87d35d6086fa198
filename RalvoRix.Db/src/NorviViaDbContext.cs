/*
 * Entity Framework context for the device data: indicators, heartbeats, commands, logs, settings
 * and installed libraries, placed in the Indicator schema by default. The connection-string
 * constructor can send each generated SQL statement to log4net at Debug level.
 */
using System.Data.Entity ;
using RalvoRix.Db.Data ;

namespace RalvoRix.Db {
	public class NorviViaDbContext : DbContext {
		public NorviViaDbContext() {}

		public NorviViaDbContext(string connectionString, bool logDbQueries) : base(connectionString)
		{
			if (logDbQueries) {
				Database.Log = msg => {
					// The logger is looked up per message by runtime type, so a subclass logs
					// under its own name.
					log4net.LogManager.GetLogger(GetType()).Debug(msg);
				} ;
			}
		}

		public DbSet<Indicator> Indicators { get; set; }
		public DbSet<Heartbeat> Heartbeats { get; set; }
		public DbSet<IndicatorCommand> IndicatorCommands { get; set; }
		public DbSet<LogEntry> LogEntries { get; set; }
		public DbSet<LogPosition> LogPosition { get; set; }
		public DbSet<DeviceInfo> DeviceInfo { get; set; }
		public DbSet<Settings> Settings { get; set; }
		public DbSet<IndicatorLibrary> IndicatorLibraries { get; set; }

		protected override void OnModelCreating(DbModelBuilder modelBuilder) {
			modelBuilder.HasDefaultSchema("Indicator") ;
			// The nested SerializedValue properties map to columns named IdList and NtpServers
			// instead of their default names.
			modelBuilder.Types<IndicatorCommand>().Configure(ctc => {
				ctc.Property(cust => cust.IdList.SerializedValue).HasColumnName("IdList");
			} ) ;
			modelBuilder.Types<SettingsTime>().Configure(ctc => {
				ctc.Property(cust => cust.ntpServers.SerializedValue).HasColumnName("NtpServers");
			} ) ;
			base.OnModelCreating(modelBuilder) ;
		} 
	}
}
