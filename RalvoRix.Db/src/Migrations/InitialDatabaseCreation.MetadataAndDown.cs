/*
 * Holds the migration-metadata half of an Entity Framework 6 code-first migration, plus the Down
 * step that removes everything in the Indicator schema that this migration created. The explicit
 * IMigrationMetadata members give EF the migration's identity and its target-model snapshot, which
 * is read from the resources embedded with this type. Down works in three passes: it drops every
 * foreign key, then every index, then every table. Each table is dropped only after the tables
 * that point at it.
 */
namespace RalvoRix.Db.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class InitialDatabaseCreation : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// The ResourceManager looks up resources named after this type's full name in its
        /// assembly, so the embedded resource file must keep that name for Target to resolve.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(InitialDatabaseCreation));
        
        /// <summary>
        /// EF keys this migration by the Id string in its migrations history table, so changing the
        /// string makes EF treat the migration as a different, unapplied one.
        /// </summary>
        string IMigrationMetadata.Id
        {
            get { return "201511181040170_InitialDatabaseCreation"; }
        }
        
        /// <summary>
        /// Returns null, so EF is given no source-model snapshot for this migration.
        /// </summary>
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        /// <summary>
        /// Returns the Target string resource, which EF compares against the current model to
        /// detect model changes.
        /// </summary>
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        /// <summary>
        /// Undoes the schema this migration creates, and runs when the database is moved to a
        /// migration earlier than this one.
        /// </summary>
        public override void Down()
        {
            // Foreign keys are removed first so that no constraint still references a table when
            // the tables are dropped further down.
            DropForeignKey("Indicator.IndicatorUserInfoes", "UserId", "Indicator.IndicatorUsers");
            DropForeignKey("Indicator.IndicatorUsers", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.IndicatorUserPrivileges", "UserId", "Indicator.IndicatorUsers");
            DropForeignKey("Indicator.SettingsTimes", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsTemperatures", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsSpectras", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsSpectraPrefetches", "SettingsId", "Indicator.SettingsSpectras");
            DropForeignKey("Indicator.SettingsSpectraBackgrounds", "SettingsId", "Indicator.SettingsSpectras");
            DropForeignKey("Indicator.SettingsSolvers", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsScreens", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsResults", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsPasswords", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsNetworkWlans", "SettingsId", "Indicator.SettingsNetworks");
            DropForeignKey("Indicator.SettingsNetworks", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsInstruments", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsInstrumentScans", "SettingsId", "Indicator.SettingsInstruments");
            DropForeignKey("Indicator.SettingsInstrumentScanAutoExposures", "SettingsId", "Indicator.SettingsInstrumentScans");
            DropForeignKey("Indicator.SettingsInstrumentAddSubstances", "SettingsId", "Indicator.SettingsInstruments");
            DropForeignKey("Indicator.SettingsHeaders", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsDisplaySpectraTruncates", "SettingsId", "Indicator.SettingsDisplaySpectras");
            DropForeignKey("Indicator.SettingsDisplaySpectraTruncate3720", "SettingsId", "Indicator.SettingsDisplaySpectraTruncates");
            DropForeignKey("Indicator.SettingsDisplaySpectraTruncate248", "SettingsId", "Indicator.SettingsDisplaySpectraTruncates");
            DropForeignKey("Indicator.SettingsDisplaySpectras", "SettingsId", "Indicator.SettingsDisplays");
            DropForeignKey("Indicator.SettingsDisplays", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsDisplayDelays", "SettingsId", "Indicator.SettingsDisplays");
            DropForeignKey("Indicator.SettingsDisplayBacklights", "SettingsId", "Indicator.SettingsDisplays");
            DropForeignKey("Indicator.SettingsDisplayBackgrounds", "SettingsId", "Indicator.SettingsDisplays");
            DropForeignKey("Indicator.SettingsDelays", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsBatteries", "SettingsId", "Indicator.Settings");
            // These two keys point at Heartbeats and DeviceInfoes rather than at Settings, so they
            // sit apart from the Settings tree above.
            DropForeignKey("Indicator.Indicators", "IndicatorId", "Indicator.Heartbeats");
            DropForeignKey("Indicator.DeviceInfoStorages", "IndicatorId", "Indicator.DeviceInfoes");
            // Column-based DropIndex calls resolve the index name from the listed columns under
            // EF's default naming, so these columns must match the ones the indexes were created
            // on.
            DropIndex("Indicator.IndicatorUserInfoes", new[] { "UserId" });
            DropIndex("Indicator.IndicatorUserPrivileges", new[] { "UserId" });
            DropIndex("Indicator.IndicatorUsers", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsTimes", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsTemperatures", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsSpectraPrefetches", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsSpectraBackgrounds", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsSpectras", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsSolvers", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsScreens", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsResults", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsPasswords", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsNetworkWlans", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsNetworks", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsInstrumentScanAutoExposures", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsInstrumentScans", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsInstrumentAddSubstances", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsInstruments", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsHeaders", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDisplaySpectraTruncate3720", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDisplaySpectraTruncate248", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDisplaySpectraTruncates", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDisplaySpectras", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDisplayDelays", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDisplayBacklights", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDisplayBackgrounds", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDisplays", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDelays", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsBatteries", new[] { "SettingsId" });
            // Settings carries two indexes. This one is found by its TemplateName column, and the
            // next one is removed by its explicit name.
            DropIndex("Indicator.Settings", new[] { "TemplateName" });
            // Dropping by name is needed here because IX_Settings is not derived from a single
            // column name.
            DropIndex("Indicator.Settings", "IX_Settings");
            DropIndex("Indicator.LogEntries", new[] { "IndicatorId" });
            DropIndex("Indicator.Indicators", new[] { "IndicatorId" });
            DropIndex("Indicator.DeviceInfoStorages", new[] { "IndicatorId" });
            // Tables go from the leaves up, so each child table is gone before its parent.
            DropTable("Indicator.IndicatorUserInfoes");
            DropTable("Indicator.IndicatorUserPrivileges");
            DropTable("Indicator.IndicatorUsers");
            DropTable("Indicator.SettingsTimes");
            DropTable("Indicator.SettingsTemperatures");
            DropTable("Indicator.SettingsSpectraPrefetches");
            DropTable("Indicator.SettingsSpectraBackgrounds");
            DropTable("Indicator.SettingsSpectras");
            DropTable("Indicator.SettingsSolvers");
            DropTable("Indicator.SettingsScreens");
            DropTable("Indicator.SettingsResults");
            DropTable("Indicator.SettingsPasswords");
            DropTable("Indicator.SettingsNetworkWlans");
            DropTable("Indicator.SettingsNetworks");
            DropTable("Indicator.SettingsInstrumentScanAutoExposures");
            DropTable("Indicator.SettingsInstrumentScans");
            DropTable("Indicator.SettingsInstrumentAddSubstances");
            DropTable("Indicator.SettingsInstruments");
            DropTable("Indicator.SettingsHeaders");
            // Example of the leaf-first order for one chain: SettingsDisplaySpectraTruncate3720 is
            // dropped here, then SettingsDisplaySpectraTruncates, then SettingsDisplaySpectras,
            // then SettingsDisplays, and finally Settings, following their SettingsId references
            // upward.
            DropTable("Indicator.SettingsDisplaySpectraTruncate3720");
            DropTable("Indicator.SettingsDisplaySpectraTruncate248");
            DropTable("Indicator.SettingsDisplaySpectraTruncates");
            DropTable("Indicator.SettingsDisplaySpectras");
            DropTable("Indicator.SettingsDisplayDelays");
            DropTable("Indicator.SettingsDisplayBacklights");
            DropTable("Indicator.SettingsDisplayBackgrounds");
            DropTable("Indicator.SettingsDisplays");
            DropTable("Indicator.SettingsDelays");
            DropTable("Indicator.SettingsBatteries");
            // Settings is the parent of every Settings* table and of IndicatorUsers, so it comes
            // after all of them.
            DropTable("Indicator.Settings");
            DropTable("Indicator.LogPositions");
            DropTable("Indicator.LogEntries");
            DropTable("Indicator.Indicators");
            DropTable("Indicator.IndicatorCommands");
            // Heartbeats is dropped after Indicators, whose IndicatorId key referenced it.
            DropTable("Indicator.Heartbeats");
            DropTable("Indicator.Files");
            DropTable("Indicator.DeviceInfoStorages");
            // DeviceInfoes goes last, after DeviceInfoStorages, which referenced it through
            // IndicatorId.
            DropTable("Indicator.DeviceInfoes");
        }
    }
}
