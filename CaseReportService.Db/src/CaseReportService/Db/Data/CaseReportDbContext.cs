/*
 * Entity Framework context that exposes case reports and their items, with both tables mapped into
 * the CaseReport schema. The constructor that takes a connection string sets a three-minute
 * command timeout and can pass the generated SQL to a debug logger.
 */
using log4net;
using System.Data.Entity;

namespace CaseReportService.Db.Data
{
    public class CaseReportDbContext : DbContext
    {
        public DbSet<CaseReport> CaseReports { get; set; }
        public DbSet<CaseReportItem> CaseReportItems { get; set; }

        public CaseReportDbContext() { }

        public CaseReportDbContext(string connectionString, bool logDbQueries) : base(connectionString)
        {
            Database.CommandTimeout = (int)(System.TimeSpan.FromMinutes(3).TotalSeconds);
            if (logDbQueries)
            {
                Database.Log = msg => LogManager.GetLogger(GetType()).Debug(msg);
            }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema("CaseReport");
        }
    }
}
