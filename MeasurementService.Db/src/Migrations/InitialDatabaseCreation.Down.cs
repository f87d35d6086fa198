/*
 * Rolls the database back past the InitialDatabaseCreation migration by removing the listed
 * foreign keys, indexes and tables in the Measurement schema. Down works in three phases: it drops
 * the foreign keys first, then the indexes on the foreign-key columns, then the tables.
 * Constraints come first because a table cannot be dropped while another table's foreign key still
 * references it. The class is partial, so this Down method and the metadata Id in the designer
 * half form one migration that Entity Framework's runner selects by that Id when moving the
 * database to an earlier state.
 */
namespace MeasurementService.Db.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class InitialDatabaseCreation : DbMigration
    {
        /// <summary>
        /// Entity Framework calls this when downgrading past this migration; each call below only
        /// queues an operation, and the runner turns the queue into SQL and executes it after the
        /// method returns.
        /// </summary>
        public override void Down()
        {
            // Composite keys are identified by their column arrays: these two columns point at the
            // two-part (MeasurementId, MeasurementVersion) key of MeasurementResults, so the array
            // must list the same columns in the same order as when the key was created.
            this.DropForeignKey(
                "Measurement.MeasurementResultMatches",
                new[] { "MeasurementResult_MeasurementId", "MeasurementResult_MeasurementVersion" },
                "Measurement.MeasurementResults");
            this.DropForeignKey(
                "Measurement.MeasurementResultMatches",
                new[] { "LibraryItem_Id", "LibraryItem_LibraryId", "LibraryItem_LibraryVersion" },
                "Measurement.LibraryItems");
            this.DropForeignKey("Measurement.MeasurementResults", new[] { "MeasurementId", "MeasurementVersion" }, "Measurement.Measurements");
            this.DropForeignKey("Measurement.Calibrates", new[] { "MeasurementId", "MeasurementVersion" }, "Measurement.MeasurementResults");
            // The single-column overload takes a plain string; the constraint is found by
            // dependent table, column and principal table, so all three strings must match the
            // created key exactly.
            this.DropForeignKey("Measurement.Measurements", "MeasurementData_Id", "Measurement.MeasurementDatas");
            this.DropForeignKey("Measurement.LibraryItemLanguageDatas", "LanguageDataId", "Measurement.SubstanceLanguageSpecificDatas");
            this.DropForeignKey(
                "Measurement.LibraryItemLanguageDatas",
                new[] { "LibraryItemId", "LibraryId", "LibraryVersion" },
                "Measurement.LibraryItems");
            this.DropForeignKey("Measurement.SubstanceGhsDatas", "SubstanceLanguageSpecificDataId", "Measurement.SubstanceLanguageSpecificDatas");
            this.DropForeignKey(
                "Measurement.SubstanceGhsPrecautionaries",
                "SubstanceGhsData_SubstanceLanguageSpecificDataId",
                "Measurement.SubstanceGhsDatas");
            this.DropForeignKey(
                "Measurement.SubstanceGhsClassifications",
                "SubstanceGhsData_SubstanceLanguageSpecificDataId",
                "Measurement.SubstanceGhsDatas");
            this.DropForeignKey("Measurement.SubstanceCustomDatas", "SubstanceLanguageSpecificDataId", "Measurement.SubstanceLanguageSpecificDatas");
            this.DropForeignKey("Measurement.LibraryItems", "SubstanceData_Id", "Measurement.SubstanceDatas");
            this.DropForeignKey("Measurement.LibraryItems", "MeasurementData_Id", "Measurement.MeasurementDatas");
            // MeasurementDatas has three separate keys into Spectra, on ProcessedSpectrum_Id,
            // Foreground_Id and Background_Id, so each needs its own drop.
            this.DropForeignKey("Measurement.MeasurementDatas", "ProcessedSpectrum_Id", "Measurement.Spectra");
            this.DropForeignKey("Measurement.MeasurementDatas", "Foreground_Id", "Measurement.Spectra");
            this.DropForeignKey("Measurement.MeasurementDatas", "Background_Id", "Measurement.Spectra");
            // LibraryItems references Libraries through the pair (LibraryId, LibraryVersion), so
            // the item key includes the library's version as well as its id.
            this.DropForeignKey("Measurement.LibraryItems", new[] { "LibraryId", "LibraryVersion" }, "Measurement.Libraries");
            this.DropForeignKey("Measurement.LibraryItemCategories", "CategoryId", "Measurement.Categories");
            this.DropForeignKey(
                "Measurement.LibraryItemCategories",
                new[] { "LibraryItemId", "LibraryId", "LibraryVersion" },
                "Measurement.LibraryItems");
            this.DropForeignKey("Measurement.LibraryLanguageDatas", "LanguageDataId", "Measurement.LibraryLanguageSpecificDatas");
            this.DropForeignKey("Measurement.LibraryLanguageDatas", new[] { "LibraryId", "LibraryVersion" }, "Measurement.Libraries");
            this.DropForeignKey("Measurement.Libraries", "Data_Id", "Measurement.LibraryDatas");
            // Indexes are removed only after every foreign key above is gone; Entity Framework
            // builds each index name from the column list, so these arrays must match the indexed
            // columns exactly.
            this.DropIndex("Measurement.LibraryItemLanguageDatas", new[] { "LanguageDataId" });
            this.DropIndex("Measurement.LibraryItemLanguageDatas", new[] { "LibraryItemId", "LibraryId", "LibraryVersion" });
            this.DropIndex("Measurement.LibraryItemCategories", new[] { "CategoryId" });
            this.DropIndex("Measurement.LibraryItemCategories", new[] { "LibraryItemId", "LibraryId", "LibraryVersion" });
            this.DropIndex("Measurement.LibraryLanguageDatas", new[] { "LanguageDataId" });
            this.DropIndex("Measurement.LibraryLanguageDatas", new[] { "LibraryId", "LibraryVersion" });
            this.DropIndex("Measurement.MeasurementResultMatches", new[] { "MeasurementResult_MeasurementId", "MeasurementResult_MeasurementVersion" });
            this.DropIndex("Measurement.MeasurementResultMatches", new[] { "LibraryItem_Id", "LibraryItem_LibraryId", "LibraryItem_LibraryVersion" });
            this.DropIndex("Measurement.Calibrates", new[] { "MeasurementId", "MeasurementVersion" });
            this.DropIndex("Measurement.MeasurementResults", new[] { "MeasurementId", "MeasurementVersion" });
            this.DropIndex("Measurement.Measurements", new[] { "MeasurementData_Id" });
            this.DropIndex("Measurement.SubstanceGhsPrecautionaries", new[] { "SubstanceGhsData_SubstanceLanguageSpecificDataId" });
            this.DropIndex("Measurement.SubstanceGhsClassifications", new[] { "SubstanceGhsData_SubstanceLanguageSpecificDataId" });
            this.DropIndex("Measurement.SubstanceGhsDatas", new[] { "SubstanceLanguageSpecificDataId" });
            this.DropIndex("Measurement.SubstanceCustomDatas", new[] { "SubstanceLanguageSpecificDataId" });
            this.DropIndex("Measurement.MeasurementDatas", new[] { "ProcessedSpectrum_Id" });
            this.DropIndex("Measurement.MeasurementDatas", new[] { "Foreground_Id" });
            this.DropIndex("Measurement.MeasurementDatas", new[] { "Background_Id" });
            this.DropIndex("Measurement.LibraryItems", new[] { "SubstanceData_Id" });
            this.DropIndex("Measurement.LibraryItems", new[] { "MeasurementData_Id" });
            this.DropIndex("Measurement.LibraryItems", new[] { "LibraryId", "LibraryVersion" });
            this.DropIndex("Measurement.Libraries", new[] { "Data_Id" });
            // Link tables that referenced other tables (LibraryItemLanguageDatas,
            // LibraryItemCategories, LibraryLanguageDatas) are dropped before the principal tables
            // they pointed at, matching the dependency order of the keys removed above.
            this.DropTable("Measurement.LibraryItemLanguageDatas");
            this.DropTable("Measurement.LibraryItemCategories");
            this.DropTable("Measurement.LibraryLanguageDatas");
            this.DropTable("Measurement.MeasurementResultMatches");
            this.DropTable("Measurement.Calibrates");
            this.DropTable("Measurement.MeasurementResults");
            this.DropTable("Measurement.Measurements");
            this.DropTable("Measurement.SubstanceGhsPrecautionaries");
            this.DropTable("Measurement.SubstanceGhsClassifications");
            this.DropTable("Measurement.SubstanceGhsDatas");
            this.DropTable("Measurement.SubstanceCustomDatas");
            this.DropTable("Measurement.SubstanceLanguageSpecificDatas");
            this.DropTable("Measurement.SubstanceDatas");
            this.DropTable("Measurement.Spectra");
            this.DropTable("Measurement.MeasurementDatas");
            this.DropTable("Measurement.LibraryItems");
            this.DropTable("Measurement.LibraryLanguageSpecificDatas");
            this.DropTable("Measurement.LibraryDatas");
            // Libraries goes after LibraryItems and LibraryLanguageDatas, whose keys referenced
            // its (LibraryId, LibraryVersion) pair, and after LibraryDatas, which Libraries itself
            // pointed to through Data_Id.
            this.DropTable("Measurement.Libraries");
            this.DropTable("Measurement.Categories");
        }
    }
}
