/*
 * Entity Framework 6 context that exposes the measurement, library, library item, category and
 * image capture tables in the "Measurement" schema. The two-argument constructor sets a 180-second
 * command timeout and can send generated SQL to log4net. OnModelCreating names the many-to-many
 * join tables and their key columns, and maps the SerializedValue of each persistable collection
 * property to a column named after that property.
 */
using System.Data.Entity;
using log4net;

namespace MeasurementService.Db.Data
{
    public class MeasurementDbContext : DbContext
    {
        /// <summary>
        /// Uses DbContext's parameterless constructor, so Entity Framework picks the connection by
        /// its own convention and the timeout and logging below are not applied.
        /// </summary>
        public MeasurementDbContext()
        {
        }

        public MeasurementDbContext(string connectionString, bool logDbQueries) : base(connectionString)
        {
            // CommandTimeout is in seconds, so queries may run for up to three minutes before they
            // fail.
            Database.CommandTimeout = 180;
            if (logDbQueries)
            {
                // Each logged message is written at Debug level under a logger for the context's
                // runtime type.
                Database.Log = msg => LogManager.GetLogger(GetType()).Debug(msg);
            }
        }

        public DbSet<Measurement> Measurements { get; set; }
        public DbSet<Library> Libraries { get; set; }
        public DbSet<LibraryItem> LibraryItems { get; set; }
        public DbSet<Category> Categories { get; set; }
        public DbSet<ImageCapture> ImageCaptures { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Defines which schema the tables are created in.
            modelBuilder.HasDefaultSchema("Measurement");

            // Join table for Library and its language data; the left key has two columns because
            // Library's key is a pair, and Entity Framework matches these names to the key by
            // position.
            modelBuilder.Entity<Library>().HasMany(s => s.LanguageSpecificData)
                .WithMany()
                .Map(
                    cs =>
                    {
                        cs.MapLeftKey("LibraryId", "LibraryVersion");
                        cs.MapRightKey("LanguageDataId");
                        cs.ToTable("LibraryLanguageDatas");
                    });

            modelBuilder.Entity<LibraryItem>().HasMany(s => s.SubstanceLanguageSpecificData)
                .WithMany()
                .Map(
                    cs =>
                    {
                        // LibraryItem's key has three parts, so its join tables carry all three
                        // columns in key order.
                        cs.MapLeftKey("LibraryItemId", "LibraryId", "LibraryVersion");
                        cs.MapRightKey("LanguageDataId");
                        cs.ToTable("LibraryItemLanguageDatas");
                    });

            modelBuilder.Entity<LibraryItem>().HasMany(s => s.Categories)
                .WithMany()
                .Map(
                    cs =>
                    {
                        cs.MapLeftKey("LibraryItemId", "LibraryId", "LibraryVersion");
                        cs.MapRightKey("CategoryId");
                        cs.ToTable("LibraryItemCategories");
                    });

            // Stores the collection as its single serialized string in a column named
            // LibraryIdList instead of a name derived from the nested property path.
            modelBuilder.Types<MeasurementResult>()
                .Configure(
                    ctc =>
                        ctc.Property(t => t.LibraryIdList.SerializedValue).HasColumnName("LibraryIdList"));

            modelBuilder.Types<MeasurementResult>()
                .Configure(
                    ctc =>
                        ctc.Property(t => t.ScreenType.SerializedValue).HasColumnName("ScreenType"));

            modelBuilder.Types<SubstanceData>()
                .Configure(
                    ctc =>
                        ctc.Property(t => t.CasList.SerializedValue).HasColumnName("CasList"));

            modelBuilder.Types<SubstanceData>()
                .Configure(
                    ctc =>
                        ctc.Property(t => t.DataTypes.SerializedValue).HasColumnName("DataTypes"));

            modelBuilder.Types<SubstanceLanguageSpecificData>()
                .Configure(
                    ctc =>
                        ctc.Property(t => t.ReferenceUriList.SerializedValue).HasColumnName("ReferenceUriList"));

            modelBuilder.Types<SubstanceLanguageSpecificData>()
                .Configure(
                    ctc =>
                        ctc.Property(t => t.SynonymList.SerializedValue).HasColumnName("SynonymList"));
                
            // LibraryData reuses the column name DataTypes from SubstanceData; each setting
            // applies only to the table of its own type.
            modelBuilder.Types<LibraryData>()
                .Configure(
                    ctc =>
                        ctc.Property(t => t.DataTypes.SerializedValue).HasColumnName("DataTypes"));
        }
    }
}
