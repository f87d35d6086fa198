namespace RalvoRix.Db.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class HeartbeatUpdate : DbMigration
    {
        public override void Up()
        {
            AddColumn("Indicator.Heartbeats", "SerialNumber", c => c.String());
            AddColumn("Indicator.Heartbeats", "ProductType", c => c.String());
            AddColumn("Indicator.Heartbeats", "FactoryResetPerformed", c => c.DateTime());
            AddColumn("Indicator.Indicators", "SerialNumber", c => c.String());
            DropColumn("Indicator.Indicators", "IndicatorType");
            // Renaming instead of dropping and re-adding keeps the existing values, which now sit
            // under ModelName.
            RenameColumn("Indicator.Heartbeats", "IndicatorType", "ModelName");

            // Must run after the SerialNumber columns are added above and before
            // SettingsHeaders.serialNumber is dropped below. An indicator with no matching
            // settings header gets NULL.
            Sql("update Indicator.Indicators set SerialNumber=(select top 1 SerialNumber from Indicator.Settings, Indicator.SettingsHeaders where Settings.Id=SettingsHeaders.SettingsId and Settings.IndicatorId = Indicators.IndicatorId)");
            Sql("update Indicator.Heartbeats set SerialNumber=(select top 1 SerialNumber from Indicator.Settings, Indicator.SettingsHeaders where Settings.Id=SettingsHeaders.SettingsId and Settings.IndicatorId = Heartbeats.IndicatorId)");

            DropColumn("Indicator.SettingsHeaders", "deviceName");
            DropColumn("Indicator.SettingsHeaders", "modelName");
            DropColumn("Indicator.SettingsHeaders", "deviceType");
            DropColumn("Indicator.SettingsHeaders", "serialNumber");
        }
        
        public override void Down()
        {
            // The restored columns come back empty, and serial numbers are not copied back to
            // SettingsHeaders. Only the rename keeps its values.
            RenameColumn("Indicator.Heartbeats", "ModelName", "IndicatorType");
            AddColumn("Indicator.SettingsHeaders", "serialNumber", c => c.String());
            AddColumn("Indicator.SettingsHeaders", "deviceType", c => c.String());
            AddColumn("Indicator.SettingsHeaders", "modelName", c => c.String());
            AddColumn("Indicator.SettingsHeaders", "deviceName", c => c.String());
            AddColumn("Indicator.Indicators", "IndicatorType", c => c.String());
            DropColumn("Indicator.Indicators", "SerialNumber");
            DropColumn("Indicator.Heartbeats", "SerialNumber");
            DropColumn("Indicator.Heartbeats", "ProductType");
            DropColumn("Indicator.Heartbeats", "FactoryResetPerformed");
        }
    }
}
