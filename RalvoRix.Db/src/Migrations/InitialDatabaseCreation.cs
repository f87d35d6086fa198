namespace RalvoRix.Db.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class InitialDatabaseCreation : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "Indicator.DeviceInfoes",
                c => new
                    {
                        IndicatorId = c.String(nullable: false, maxLength: 128),
                        Cpu = c.String(),
                        Firmware = c.String(),
                        Software = c.String(),
                        DacTemp = c.Double(nullable: false),
                        Mac = c.String(),
                        Ip = c.String(),
                        CpuTemp = c.Double(nullable: false),
                        ControllerTemp = c.Int(nullable: false),
                        ControllerHumidity = c.Double(nullable: false),
                        DeviceName = c.String(),
                        Timestamp = c.DateTime(nullable: false),
                        CreateUser = c.String(),
                        UpdateTimestamp = c.DateTime(),
                        UpdateUser = c.String(),
                    })
                .PrimaryKey(t => t.IndicatorId);
            
            CreateTable(
                "Indicator.DeviceInfoStorages",
                c => new
                    {
                        IndicatorId = c.String(nullable: false, maxLength: 128),
                        SdCardUsageSummary = c.String(),
                        SerialNumber = c.String(),
                        NandCardUsageSummary = c.String(),
                    })
                .PrimaryKey(t => t.IndicatorId)
                .ForeignKey("Indicator.DeviceInfoes", t => t.IndicatorId)
                .Index(t => t.IndicatorId);
            
            CreateTable(
                "Indicator.Files",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Path = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "Indicator.Heartbeats",
                c => new
                    {
                        IndicatorId = c.String(nullable: false, maxLength: 128),
                        IpAddress = c.String(),
                        TimestampUtc = c.DateTime(nullable: false),
                        DeviceTimestampUtc = c.DateTime(nullable: false),
                        Status = c.String(),
                        Sensor = c.String(),
                        Code = c.String(),
                        Barcode = c.String(),
                        SerialNumber = c.String(),
                        SdCard = c.String(),
                        NandCard = c.String(),
                        Version = c.Int(nullable: false),
                        CreateTimestamp = c.DateTime(nullable: false),
                        CreateUser = c.String(),
                        UpdateTimestamp = c.DateTime(),
                        UpdateUser = c.String(),
                    })
                .PrimaryKey(t => t.IndicatorId);
            
            CreateTable(
                "Indicator.IndicatorCommands",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 128),
                        CommandId = c.Int(nullable: false),
                        EndpointUri = c.String(),
                        Port = c.Int(nullable: false),
                        ScriptPath = c.String(),
                        File = c.String(),
                        CreateTimestampUtc = c.DateTime(nullable: false),
                        CreateUser = c.String(),
                        UpdateTimestampUtc = c.DateTime(),
                        UpdateUser = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "Indicator.Indicators",
                c => new
                    {
                        IndicatorId = c.String(nullable: false, maxLength: 128),
                        Name = c.String(),
                        Label = c.String(),
                        Description = c.String(),
                        CreateTimestampUtc = c.DateTime(nullable: false),
                        CreateUser = c.String(),
                        UpdateTimestampUtc = c.DateTime(),
                        UpdateUser = c.String(),
                    })
                .PrimaryKey(t => t.IndicatorId)
                .ForeignKey("Indicator.Heartbeats", t => t.IndicatorId)
                .Index(t => t.IndicatorId);
            
            CreateTable(
                "Indicator.LogEntries",
                t => new
                    {
                        IndicatorId = t.String(nullable: false, maxLength: 128),
                        Index = t.Int(nullable: false),
                        Line = t.String(),
                        Source = t.String(),
                        Timestamp = t.DateTime(nullable: false),
                        CreateUser = t.String(),
                        UpdateTimestamp = t.DateTime(),
                        UpdateUser = t.String(),
                    })
                .PrimaryKey(t => new { t.IndicatorId, t.Index })
                .Index(t => t.IndicatorId);
            
            CreateTable(
                "Indicator.LogPositions",
                c => new
                    {
                        IndicatorId = c.String(nullable: false, maxLength: 128),
                        Path = c.String(),
                        Position = c.Int(nullable: false),
                        Timestamp = c.DateTime(nullable: false),
                        CreateUser = c.String(),
                        UpdateTimestamp = c.DateTime(),
                        UpdateUser = c.String(),
                    })
                .PrimaryKey(t => t.IndicatorId);
            
            CreateTable(
                "Indicator.Settings",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        IndicatorId = c.String(maxLength: 128),
                        Version = c.Int(nullable: false),
                        TemplateName = c.String(maxLength: 128),
                        Port = c.Int(nullable: false),
                        ServerName = c.String(),
                        Name = c.String(),
                        CreateTimestamp = c.DateTime(nullable: false),
                        CreateUser = c.String(),
                        UpdateTimestamp = c.DateTime(),
                        UpdateUser = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => new { t.IndicatorId, t.Version, t.TemplateName }, unique: true, name: "IX_Settings")
                .Index(t => t.TemplateName);
            
            CreateTable(
                "Indicator.SettingsBatteries",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        MinimumVoltage = c.Int(nullable: false),
                        MaximumVoltage = c.Double(nullable: false),
                        MinimumMemory = c.Int(nullable: false),
                        MaximumCurrent = c.Double(nullable: false),
                        MaximumTime = c.Double(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDelays",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        InterReadingSeconds = c.Int(nullable: false),
                        InterReadingMinutes = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplays",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplayBackgrounds",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        ShowBackground = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsDisplays", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplayBacklights",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        BacklightIntensity = c.Double(nullable: false),
                        BacklightTime = c.Double(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsDisplays", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplayDelays",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        TimeSeconds = c.Int(nullable: false),
                        TimeMinutes = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsDisplays", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplaySpectras",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsDisplays", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplaySpectraTruncates",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsDisplaySpectras", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplaySpectraTruncate248",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        MinX = c.Int(nullable: false),
                        MaxY = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsDisplaySpectraTruncates", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsDisplaySpectraTruncate3720",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        MinX = c.Int(nullable: false),
                        MaxY = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsDisplaySpectraTruncates", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsHeaders",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        ProductCode = c.String(),
                        Name = c.String(),
                        Units = c.String(),
                        LoggedString = c.String(),
                        Description = c.String(),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsInstruments",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        CalculateUncertainty = c.Boolean(nullable: false),
                        ColdScanStart = c.Int(nullable: false),
                        ColdScanEnd = c.Int(nullable: false),
                        ReflectToTransmission = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsInstrumentAddSubstances",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        MaximumScanCount = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsInstruments", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsInstrumentScans",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        DefaultScanCount = c.Int(nullable: false),
                        ExposureTime = c.Double(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsInstruments", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsInstrumentScanAutoExposures",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        UseAutoExposureControl = c.Boolean(nullable: false),
                        MaximumExposureTime = c.Int(nullable: false),
                        DyeScanCount = c.Int(nullable: false),
                        SpectrumScanCount = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsInstrumentScans", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsNetworks",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        UseEthernetIpFrom = c.Boolean(nullable: false),
                        EthernetIp = c.String(),
                        EthernetSubnetMask = c.String(),
                        UseWirelessIpFrom = c.Boolean(nullable: false),
                        WirelessSsid = c.String(),
                        WirelessIp = c.String(),
                        WirelessSubnetMask = c.String(),
                        WirelessGateway = c.String(),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsNetworkWlans",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        LocalIpAddress = c.String(),
                        RemoteIpAddress = c.String(),
                        NetMask = c.String(),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsNetworks", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsPasswords",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        ExportPassword = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsResults",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        TimeDelayValleyStep = c.Double(nullable: false),
                        HeaderFilter = c.Int(nullable: false),
                        MinimumTimeDelayValley = c.Int(nullable: false),
                        ConcentrationFormat = c.String(),
                        ConcentrationUnits = c.String(),
                        ConcentrationLabel = c.String(),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsScreens",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        FontFileName = c.String(),
                        FontSize = c.Double(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsSolvers",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        CoefficientCount = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsSpectras",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsSpectraBackgrounds",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        NumSamples = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsSpectras", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsSpectraPrefetches",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        ShouldPrefetch = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.SettingsSpectras", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsTemperatures",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        TriggerLow = c.Int(nullable: false),
                        TriggerHigh = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.SettingsTimes",
                c => new
                    {
                        SettingsId = c.Int(nullable: false),
                        Time = c.String(),
                        DateTime = c.String(),
                        TimeFormat24 = c.Boolean(nullable: false),
                        DateFormatMonthFirst = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.SettingsId)
                .ForeignKey("Indicator.Settings", t => t.SettingsId)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.IndicatorUsers",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        SettingsId = c.Int(nullable: false),
                        UserName = c.String(),
                        NormalPassword = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("Indicator.Settings", t => t.SettingsId, cascadeDelete: true)
                .Index(t => t.SettingsId);
            
            CreateTable(
                "Indicator.IndicatorUserPrivileges",
                c => new
                    {
                        UserId = c.Int(nullable: false),
                        AllowMenu = c.Boolean(nullable: false),
                        AllowViewResults = c.Boolean(nullable: false),
                        AllowName = c.Boolean(nullable: false),
                        AllowHgbEstimates = c.Boolean(nullable: false),
                        AllowA1cEstimates = c.Boolean(nullable: false),
                        AllowSampleType = c.Boolean(nullable: false),
                        AllowSampleId = c.Boolean(nullable: false),
                        AllowPaLocationId = c.Boolean(nullable: false),
                        AllowPaOperatorId = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.UserId)
                .ForeignKey("Indicator.IndicatorUsers", t => t.UserId)
                .Index(t => t.UserId);
            
            CreateTable(
                "Indicator.IndicatorUserInfoes",
                c => new
                    {
                        UserId = c.Int(nullable: false),
                        Name = c.String(),
                        Description = c.String(),
                    })
                .PrimaryKey(t => t.UserId)
                .ForeignKey("Indicator.IndicatorUsers", t => t.UserId)
                .Index(t => t.UserId);
            
        }
    }
}
