namespace RalvoRix.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class DeviceConfiguration : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(DeviceConfiguration));
        
        public override void Up()
        {
            DropForeignKey("Indicator.SettingsDisplayBackgrounds", "SettingsId", "Indicator.SettingsDisplays");
            DropForeignKey("Indicator.SettingsDisplaySpectras", "SettingsId", "Indicator.SettingsDisplays");
            DropForeignKey("Indicator.SettingsDisplaySpectraTruncate248", "SettingsId", "Indicator.SettingsDisplaySpectraTruncates");
            DropForeignKey("Indicator.SettingsDisplaySpectraTruncate3720", "SettingsId", "Indicator.SettingsDisplaySpectraTruncates");
            DropForeignKey("Indicator.SettingsDisplaySpectraTruncates", "SettingsId", "Indicator.SettingsDisplaySpectras");
            DropForeignKey("Indicator.SettingsPasswords", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsSolvers", "SettingsId", "Indicator.Settings");
            DropForeignKey("Indicator.SettingsSpectraBackgrounds", "SettingsId", "Indicator.SettingsSpectras");
            DropForeignKey("Indicator.SettingsSpectraPrefetches", "SettingsId", "Indicator.SettingsSpectras");
            DropForeignKey("Indicator.SettingsSpectras", "SettingsId", "Indicator.Settings");
            DropIndex("Indicator.SettingsDisplayBackgrounds", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDisplaySpectras", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDisplaySpectraTruncates", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDisplaySpectraTruncate248", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsDisplaySpectraTruncate3720", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsPasswords", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsSolvers", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsSpectras", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsSpectraBackgrounds", new[] { "SettingsId" });
            DropIndex("Indicator.SettingsSpectraPrefetches", new[] { "SettingsId" });
            AddColumn("Indicator.DeviceInfoes", "chassisTemperature", c => c.Double(nullable: false));
            AddColumn("Indicator.SettingsBatteries", "maxUsbCurrent", c => c.Double(nullable: false));
            AddColumn("Indicator.SettingsInstrumentScans", "laser_power_mw", c => c.Double(nullable: false));
            AddColumn("Indicator.SettingsNetworks", "dorrinoServer", c => c.String());
            DropColumn("Indicator.DeviceInfoes", "chassiTemperature");
            DropColumn("Indicator.DeviceInfoes", "softwareVersion");
            DropColumn("Indicator.SettingsBatteries", "shutdown_timer");
            DropColumn("Indicator.SettingsBatteries", "voltage_shutdown");
            DropColumn("Indicator.SettingsBatteries", "poll_interval");
            DropColumn("Indicator.SettingsBatteries", "voltage_low");
            DropColumn("Indicator.SettingsBatteries", "voltage_laser_min");
            DropColumn("Indicator.SettingsInstruments", "ask_at_startup");
            DropColumn("Indicator.SettingsInstruments", "calibration_time");
            DropColumn("Indicator.SettingsInstruments", "use_real");
            DropColumn("Indicator.SettingsInstrumentScanAutoExposures", "T2");
            DropColumn("Indicator.SettingsInstrumentScanAutoExposures", "T3");
            DropColumn("Indicator.SettingsInstrumentScanAutoExposures", "T1");
            DropColumn("Indicator.SettingsResults", "residual_component_limit");
            DropColumn("Indicator.SettingsResults", "main_component_limit");
            DropColumn("Indicator.SettingsResults", "yellow_style");
            DropColumn("Indicator.SettingsResults", "substance_selected_style");
            DropColumn("Indicator.SettingsResults", "green_style");
            DropColumn("Indicator.SettingsTimes", "enableDaylightSaving");
            DropColumn("Indicator.IndicatorUserPrivileges", "usb_data_write");
            DropColumn("Indicator.IndicatorUserPrivileges", "usb_data_read");
            DropTable("Indicator.SettingsDisplayBackgrounds");
            DropTable("Indicator.SettingsDisplaySpectras");
            DropTable("Indicator.SettingsDisplaySpectraTruncates");
            DropTable("Indicator.SettingsDisplaySpectraTruncate248");
            DropTable("Indicator.SettingsDisplaySpectraTruncate3720");
            DropTable("Indicator.SettingsPasswords");
            DropTable("Indicator.SettingsSolvers");
            DropTable("Indicator.SettingsSpectras");
            DropTable("Indicator.SettingsSpectraBackgrounds");
            DropTable("Indicator.SettingsSpectraPrefetches");
        }
        
        public override void Down()
        {
            CreateTable(
                "Indicator.SettingsSpectraPrefetches",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        use = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsSpectraBackgrounds",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        blend_averages = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsSpectras",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsSolvers",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        baseline_stepsize = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsPasswords",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        timeout = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplaySpectraTruncate3720",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        min = c.Int(nullable: false),
                        max = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplaySpectraTruncate248",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        min = c.Int(nullable: false),
                        max = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplaySpectraTruncates",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplaySpectras",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplayBackgrounds",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        visible = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId);
            
            AddColumn("Indicator.IndicatorUserPrivileges", "usb_data_read", c => c.Boolean(nullable: false));
            AddColumn("Indicator.IndicatorUserPrivileges", "usb_data_write", c => c.Boolean(nullable: false));
            AddColumn("Indicator.SettingsTimes", "enableDaylightSaving", c => c.Boolean(nullable: false));
            AddColumn("Indicator.SettingsResults", "green_style", c => c.String());
            AddColumn("Indicator.SettingsResults", "substance_selected_style", c => c.String());
            AddColumn("Indicator.SettingsResults", "yellow_style", c => c.String());
            AddColumn("Indicator.SettingsResults", "main_component_limit", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsResults", "residual_component_limit", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsInstrumentScanAutoExposures", "T1", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsInstrumentScanAutoExposures", "T3", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsInstrumentScanAutoExposures", "T2", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsInstruments", "use_real", c => c.Boolean(nullable: false));
            AddColumn("Indicator.SettingsInstruments", "calibration_time", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsInstruments", "ask_at_startup", c => c.Boolean(nullable: false));
            AddColumn("Indicator.SettingsBatteries", "voltage_laser_min", c => c.Double(nullable: false));
            AddColumn("Indicator.SettingsBatteries", "voltage_low", c => c.Double(nullable: false));
            AddColumn("Indicator.SettingsBatteries", "poll_interval", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsBatteries", "voltage_shutdown", c => c.Double(nullable: false));
            AddColumn("Indicator.SettingsBatteries", "shutdown_timer", c => c.Int(nullable: false));
            AddColumn("Indicator.DeviceInfoes", "softwareVersion", c => c.String());
            AddColumn("Indicator.DeviceInfoes", "chassiTemperature", c => c.Double(nullable: false));
            DropColumn("Indicator.SettingsNetworks", "dorrinoServer");
            DropColumn("Indicator.SettingsInstrumentScans", "laser_power_mw");
            DropColumn("Indicator.SettingsBatteries", "maxUsbCurrent");
            DropColumn("Indicator.DeviceInfoes", "chassisTemperature");
            CreateIndex("Indicator.SettingsSpectraPrefetches", "SettingsId");
            CreateIndex("Indicator.SettingsSpectraBackgrounds", "SettingsId");
            CreateIndex("Indicator.SettingsSpectras", "SettingsId");
            CreateIndex("Indicator.SettingsSolvers", "SettingsId");
            CreateIndex("Indicator.SettingsPasswords", "SettingsId");
            CreateIndex("Indicator.SettingsDisplaySpectraTruncate3720", "SettingsId");
            CreateIndex("Indicator.SettingsDisplaySpectraTruncate248", "SettingsId");
            CreateIndex("Indicator.SettingsDisplaySpectraTruncates", "SettingsId");
            CreateIndex("Indicator.SettingsDisplaySpectras", "SettingsId");
            CreateIndex("Indicator.SettingsDisplayBackgrounds", "SettingsId");
            AddForeignKey("Indicator.SettingsSpectras", "SettingsId", "Indicator.Settings", "Id");
            AddForeignKey("Indicator.SettingsSpectraPrefetches", "SettingsId", "Indicator.SettingsSpectras", "SettingsId");
            AddForeignKey("Indicator.SettingsSpectraBackgrounds", "SettingsId", "Indicator.SettingsSpectras", "SettingsId");
            AddForeignKey("Indicator.SettingsSolvers", "SettingsId", "Indicator.Settings", "Id");
            AddForeignKey("Indicator.SettingsPasswords", "SettingsId", "Indicator.Settings", "Id");
            AddForeignKey("Indicator.SettingsDisplaySpectraTruncates", "SettingsId", "Indicator.SettingsDisplaySpectras", "SettingsId");
            AddForeignKey("Indicator.SettingsDisplaySpectraTruncate3720", "SettingsId", "Indicator.SettingsDisplaySpectraTruncates", "SettingsId");
            AddForeignKey("Indicator.SettingsDisplaySpectraTruncate248", "SettingsId", "Indicator.SettingsDisplaySpectraTruncates", "SettingsId");
            AddForeignKey("Indicator.SettingsDisplaySpectras", "SettingsId", "Indicator.SettingsDisplays", "SettingsId");
            AddForeignKey("Indicator.SettingsDisplayBackgrounds", "SettingsId", "Indicator.SettingsDisplays", "SettingsId");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201603231337568_DeviceConfiguration"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
