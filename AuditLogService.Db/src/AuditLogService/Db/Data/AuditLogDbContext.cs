/*
 * Entity Framework context that maps Entry and its EntryEntity scope rows into the AuditLog
 * schema, with an optional hook that sends generated SQL to log4net.
 */
using System.Data.Entity;
using log4net;


namespace AuditLogService.Db.Data
{
    public class AuditLogDbContext: DbContext
    {
        public AuditLogDbContext()
        {
        }

        public AuditLogDbContext(string connectionString, bool logDbQueries) : base(connectionString)
        {
            // Raises the command timeout to 180 seconds for queries run through this context.
            Database.CommandTimeout = 180;

            // SQL goes to the debug logger for this context's runtime type only when logDbQueries
            // is true.
            if (logDbQueries)
            {
                Database.Log = msg => { LogManager.GetLogger(GetType()).Debug(msg); };
            }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema("AuditLog");
        }

        public DbSet<EntryEntity> EntryEntities { get; set; }
        public DbSet<Entry> Entries { get; set; }
    }
}
