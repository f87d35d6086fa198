/*
 * Entity Framework context that exposes the event table. It takes its connection from the config
 * entry named DatabaseConnectionString and puts every table in the WindowsLog schema. App settings
 * decide whether the SQL it runs is logged.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;
using WindowsLogService.Db.Data;

namespace WindowsLogService.Db
{
    public class WindowsLogServiceDbContext : DbContext
    {
        public WindowsLogServiceDbContext()
            : base("DatabaseConnectionString")
        {
            // When the setting is missing, this defaults to false. A value bool.Parse cannot read,
            // such as "yes", throws, so no context can be built.
            var logDbQueries = bool.Parse(ConfigurationManager.AppSettings["LogDbQueries"] ?? "false");

            // Sets a 180-second timeout for database commands.
            Database.CommandTimeout = (int)TimeSpan.FromSeconds(180).TotalSeconds;
            if (logDbQueries)
            {
                // Each SQL message is written at Debug level to a log4net logger named after the
                // runtime type.
                Database.Log = msg => log4net.LogManager.GetLogger(GetType()).Debug(msg);
            }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Must match the WindowsLog prefix in the table names used by the migrations.
            modelBuilder.HasDefaultSchema("WindowsLog");
        }

        public DbSet<WindowsLog> WindowsLogs { get; set; }
    }
}
