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
                "Sers.ReadData",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        DeviceId = c.String(maxLength: 128),
                        MeasurementSessionGuid = c.Int(nullable: false),
                        ChannelNo = c.String(maxLength: 128),
                        CalcValue = c.Int(nullable: false),
                        MeasurementTimestamp = c.String(),
                        OriginalMeasurementTimestamp = c.String(),
                        Timestamp = c.DateTime(nullable: false),
                        EventName = c.String(),
                        Error = c.DateTime(),
                        BatchId = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "Sers.Config_DeviceConfig",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ReadPeriod = c.Int(nullable: false),
                        IpAddress = c.String(nullable: false, maxLength: 128),
                        DeviceId = c.String(nullable: false, maxLength: 128),
                        CocType = c.String(maxLength: 128),
                        Description = c.String(maxLength: 128),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.DeviceId, unique: true);
            
            CreateTable(
                "Sers.Config_General",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        DebugMode = c.Boolean(nullable: false),
                        DockerMode = c.Boolean(nullable: false),
                        ReadPeriod = c.Int(nullable: false),
                        SensorAddress = c.String(nullable: false, maxLength: 128),
                        CocType = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "Sers.Config_ParseRuleConfig",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CocType = c.String(maxLength: 128),
                        NoOfChannels = c.Int(nullable: false),
                        ChannelDataOffset = c.Double(nullable: false),
                        NoOfBytesInChannelValue = c.Int(nullable: false),
                        ChannelValueAdditionalOffset = c.Double(nullable: false),
                        ChannelValueMultiplier = c.Double(nullable: false),
                        MeasurementEndsOffset = c.Int(nullable: false),
                        BytesInTimeField = c.Int(nullable: false),
                        OutOfRange = c.Double(nullable: false),
                        InRange = c.Double(nullable: false),
                        ResultMaxIndex = c.Int(nullable: false),
                        ResultMinIndex = c.Int(nullable: false),
                        Description = c.String(maxLength: 128),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "Sers.Config_ControlMeasurementConfig",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ChannelNo = c.Int(nullable: false),
                        NominalValueThreshold = c.Int(nullable: false),
                        ScaleFactor = c.Int(nullable: false),
                        Wavelength = c.Int(nullable: false),
                        Min = c.Int(nullable: false),
                        Max = c.Int(nullable: false),
                        Unit = c.String(nullable: false, maxLength: 128),
                        StandardValue = c.Int(nullable: false),
                        ValueType = c.Int(nullable: false),
                        ValueTypeText = c.String(maxLength: 128),
                        Description = c.String(maxLength: 128),
                        ConfigGeneralID = c.Int(nullable: false),
                        Config_ParseRuleConfig_Id = c.Int(),
                        Config_ParseRuleConfig_Id1 = c.Int(),
                        Config_ParseRuleConfig_Id2 = c.Int(),
                        Config_ParseRuleConfig_Id3 = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("Sers.Config_ParseRuleConfig", t => t.Config_ParseRuleConfig_Id)
                .ForeignKey("Sers.Config_ParseRuleConfig", t => t.Config_ParseRuleConfig_Id1)
                .ForeignKey("Sers.Config_ParseRuleConfig", t => t.Config_ParseRuleConfig_Id2)
                .ForeignKey("Sers.Config_ParseRuleConfig", t => t.Config_ParseRuleConfig_Id3)
                .Index(t => t.Config_ParseRuleConfig_Id)
                .Index(t => t.Config_ParseRuleConfig_Id1)
                .Index(t => t.Config_ParseRuleConfig_Id2)
                .Index(t => t.Config_ParseRuleConfig_Id3);
            
            CreateTable(
                "Sers.ControlMeasurementResult",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        TimeStamp = c.DateTime(nullable: false),
                        Value = c.Int(nullable: false),
                        IsSent = c.Boolean(nullable: false),
                        BatchId = c.String(nullable: false, maxLength: 128),
                        ChannelNo = c.Int(nullable: false),
                        CalcValue = c.Double(nullable: false),
                        MeasurementTimestamp = c.Int(nullable: false),
                        OriginalMeasurementTimestamp = c.Int(nullable: false),
                        MeasurementSessionGuid = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        DeviceId = c.String(maxLength: 128),
                        Timestamp = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropForeignKey("Sers.Config_ControlMeasurementConfig", "Config_ParseRuleConfig_Id3", "Sers.Config_ParseRuleConfig");
            DropForeignKey("Sers.Config_ControlMeasurementConfig", "Config_ParseRuleConfig_Id2", "Sers.Config_ParseRuleConfig");
            DropForeignKey("Sers.Config_ControlMeasurementConfig", "Config_ParseRuleConfig_Id1", "Sers.Config_ParseRuleConfig");
            DropForeignKey("Sers.Config_ControlMeasurementConfig", "Config_ParseRuleConfig_Id", "Sers.Config_ParseRuleConfig");
            DropIndex("Sers.Config_ControlMeasurementConfig", new[] { "Config_ParseRuleConfig_Id3" });
            DropIndex("Sers.Config_ControlMeasurementConfig", new[] { "Config_ParseRuleConfig_Id2" });
            DropIndex("Sers.Config_ControlMeasurementConfig", new[] { "Config_ParseRuleConfig_Id1" });
            DropIndex("Sers.Config_ControlMeasurementConfig", new[] { "Config_ParseRuleConfig_Id" });
            DropIndex("Sers.Config_DeviceConfig", new[] { "DeviceId" });
            DropTable("Sers.ControlMeasurementResult");
            DropTable("Sers.Config_ControlMeasurementConfig");
            DropTable("Sers.Config_ParseRuleConfig");
            DropTable("Sers.Config_General");
            DropTable("Sers.Config_DeviceConfig");
            DropTable("Sers.ReadData");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201709041126313_InitialDatabaseCreation"; }
        }
        
        String IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        String IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
