/*
 * Entity Framework 6 migration whose Up adds and drops columns in the Indicator schema tables, in
 * groups headed by comments that name later migrations. Down undoes Up step by step in exact
 * reverse order. It drops everything Up added and re-adds the three columns Up dropped:
 * LogEntries.Timestamp, Heartbeats.IpAddress and Heartbeats.SerialNumber. Every column name is
 * passed as written, so casing and snake_case, as in osVersion versus OsVersion, become the
 * database column names.
 */
namespace RalvoRix.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    /// <summary>
    /// Stands for the migrations missing from this history between InitialDatabaseCreation and LogFormat:
    /// brings the tables to the state the later migrations start from, as their Up and Down show. What
    /// they drop, alter or rename is added with the type their Down (or, for a rename, the model) gives
    /// it; what they add is dropped.
    /// </summary>
    public sealed partial class MissingHistory : DbMigration
    {
        /// <summary>
        /// Each group runs in the order shown, and Down relies on that order. Adds within a group
        /// come before any drop, except in the HeartbeatUpdate group, which drops SerialNumber
        /// first.
        /// </summary>
        public override void Up()
        {
            // LogFormat
            AddColumn("Indicator.LogEntries", "Entry", c => c.String());
            // Timestamp is dropped with its data. Down re-creates it as a non-nullable DateTime,
            // but the old values are not restored.
            DropColumn("Indicator.LogEntries", "Timestamp");
            // Clarification
            AddColumn("Indicator.DeviceInfoes", "pollTimeSeconds", c => c.Int(nullable: false));
            // These DeviceInfoes columns are camelCase, while the Heartbeats columns added below
            // use the same ideas with different casing, such as OsVersion.
            AddColumn("Indicator.DeviceInfoes", "osVersion", c => c.String());
            AddColumn("Indicator.DeviceInfoes", "status", c => c.String());
            AddColumn("Indicator.Heartbeats", "pollTimeSeconds", c => c.Int(nullable: false));
            AddColumn("Indicator.Heartbeats", "OsVersion", c => c.String());
            AddColumn("Indicator.Heartbeats", "InternalIpAddress", c => c.String());
            // Heartbeats gets InternalIpAddress and loses IpAddress in the same group. Down
            // re-adds IpAddress as a nullable string before it drops InternalIpAddress.
            DropColumn("Indicator.Heartbeats", "IpAddress");
            // CommandDebugInfo
            AddColumn("Indicator.IndicatorCommands", "StatusInfo", c => c.String());
            // DeviceConfiguration
            AddColumn("Indicator.DeviceInfoes", "chassiTemperature", c => c.Double(nullable: false));
            // The battery, instrument and result settings columns use snake_case names. Each is
            // non-nullable except the three *_style strings.
            AddColumn("Indicator.SettingsBatteries", "shutdown_timer", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsBatteries", "voltage_shutdown", c => c.Double(nullable: false));
            AddColumn("Indicator.SettingsBatteries", "poll_interval", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsBatteries", "voltage_low", c => c.Double(nullable: false));
            AddColumn("Indicator.SettingsBatteries", "voltage_laser_min", c => c.Double(nullable: false));
            AddColumn("Indicator.SettingsInstruments", "ask_at_startup", c => c.Boolean(nullable: false));
            AddColumn("Indicator.SettingsInstruments", "calibration_time", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsInstruments", "use_real", c => c.Boolean(nullable: false));
            // T1 to T3 are non-nullable ints on the auto-exposure settings table. The
            // ExtendedAutoExposure group later adds enable to the same table.
            AddColumn("Indicator.SettingsInstrumentScanAutoExposures", "T1", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsInstrumentScanAutoExposures", "T2", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsInstrumentScanAutoExposures", "T3", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsResults", "residual_component_limit", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsResults", "main_component_limit", c => c.Int(nullable: false));
            AddColumn("Indicator.SettingsResults", "yellow_style", c => c.String());
            AddColumn("Indicator.SettingsResults", "substance_selected_style", c => c.String());
            AddColumn("Indicator.SettingsResults", "green_style", c => c.String());
            AddColumn("Indicator.SettingsTimes", "enableDaylightSaving", c => c.Boolean(nullable: false));
            AddColumn("Indicator.IndicatorUserPrivileges", "usb_data_write", c => c.Boolean(nullable: false));
            AddColumn("Indicator.IndicatorUserPrivileges", "usb_data_read", c => c.Boolean(nullable: false));
            // HeartbeatUpdate (its SQL reads SettingsHeaders.serialNumber)
            DropColumn("Indicator.Heartbeats", "SerialNumber");
            // IndicatorType goes onto both Heartbeats and Indicators as nullable strings, after
            // Heartbeats.SerialNumber has been dropped.
            AddColumn("Indicator.Heartbeats", "IndicatorType", c => c.String());
            AddColumn("Indicator.Indicators", "IndicatorType", c => c.String());
            AddColumn("Indicator.SettingsHeaders", "deviceName", c => c.String());
            AddColumn("Indicator.SettingsHeaders", "modelName", c => c.String());
            AddColumn("Indicator.SettingsHeaders", "deviceType", c => c.String());
            // serialNumber now lives on SettingsHeaders, the column the HeartbeatUpdate SQL reads,
            // in place of the dropped Heartbeats.SerialNumber.
            AddColumn("Indicator.SettingsHeaders", "serialNumber", c => c.String());
            // UpdatedTypeOfCalibrationDate
            AddColumn("Indicator.DeviceInfoes", "calibrationDate", c => c.String());
            // RemoveUserGuid
            AddColumn("Indicator.Settings", "user_guid", c => c.String());
            // RemoveEncryptionType
            AddColumn("Indicator.SettingsNetworkWlans", "encryptionType", c => c.String());
            // ExtendedAutoExposure (its SQL reads enable)
            AddColumn("Indicator.SettingsInstrumentScanAutoExposures", "enable", c => c.Boolean(nullable: false));
        }
        
        /// <summary>
        /// Down runs the groups from the last one, ExtendedAutoExposure, back to the first,
        /// LogFormat. Inside each group it reverses Up's steps, so the adds are dropped and the
        /// drops are re-added.
        /// </summary>
        public override void Down()
        {
            // This drops enable, the last column Up added, first.
            DropColumn("Indicator.SettingsInstrumentScanAutoExposures", "enable");
            DropColumn("Indicator.SettingsNetworkWlans", "encryptionType");
            DropColumn("Indicator.Settings", "user_guid");
            DropColumn("Indicator.DeviceInfoes", "calibrationDate");
            DropColumn("Indicator.SettingsHeaders", "serialNumber");
            DropColumn("Indicator.SettingsHeaders", "deviceType");
            DropColumn("Indicator.SettingsHeaders", "modelName");
            DropColumn("Indicator.SettingsHeaders", "deviceName");
            DropColumn("Indicator.Indicators", "IndicatorType");
            DropColumn("Indicator.Heartbeats", "IndicatorType");
            // SerialNumber comes back as a nullable string only after the HeartbeatUpdate group's
            // added columns are dropped. Its earlier values are gone because Up dropped the
            // column.
            AddColumn("Indicator.Heartbeats", "SerialNumber", c => c.String());
            DropColumn("Indicator.IndicatorUserPrivileges", "usb_data_read");
            DropColumn("Indicator.IndicatorUserPrivileges", "usb_data_write");
            DropColumn("Indicator.SettingsTimes", "enableDaylightSaving");
            DropColumn("Indicator.SettingsResults", "green_style");
            DropColumn("Indicator.SettingsResults", "substance_selected_style");
            DropColumn("Indicator.SettingsResults", "yellow_style");
            DropColumn("Indicator.SettingsResults", "main_component_limit");
            DropColumn("Indicator.SettingsResults", "residual_component_limit");
            DropColumn("Indicator.SettingsInstrumentScanAutoExposures", "T3");
            DropColumn("Indicator.SettingsInstrumentScanAutoExposures", "T2");
            DropColumn("Indicator.SettingsInstrumentScanAutoExposures", "T1");
            DropColumn("Indicator.SettingsInstruments", "use_real");
            DropColumn("Indicator.SettingsInstruments", "calibration_time");
            DropColumn("Indicator.SettingsInstruments", "ask_at_startup");
            DropColumn("Indicator.SettingsBatteries", "voltage_laser_min");
            DropColumn("Indicator.SettingsBatteries", "voltage_low");
            DropColumn("Indicator.SettingsBatteries", "poll_interval");
            DropColumn("Indicator.SettingsBatteries", "voltage_shutdown");
            DropColumn("Indicator.SettingsBatteries", "shutdown_timer");
            DropColumn("Indicator.DeviceInfoes", "chassiTemperature");
            DropColumn("Indicator.IndicatorCommands", "StatusInfo");
            // IpAddress is re-added before InternalIpAddress is dropped, which mirrors the
            // Clarification group run backwards.
            AddColumn("Indicator.Heartbeats", "IpAddress", c => c.String());
            DropColumn("Indicator.Heartbeats", "InternalIpAddress");
            DropColumn("Indicator.Heartbeats", "OsVersion");
            DropColumn("Indicator.Heartbeats", "pollTimeSeconds");
            DropColumn("Indicator.DeviceInfoes", "status");
            DropColumn("Indicator.DeviceInfoes", "osVersion");
            DropColumn("Indicator.DeviceInfoes", "pollTimeSeconds");
            // Timestamp returns as a non-nullable DateTime. Up dropped it, so it holds none of its
            // former values.
            AddColumn("Indicator.LogEntries", "Timestamp", c => c.DateTime(nullable: false));
            // Entry, the first column Up added, is removed last, which leaves LogEntries as it was
            // before Up.
            DropColumn("Indicator.LogEntries", "Entry");
        }
    }
}
