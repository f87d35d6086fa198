namespace RalvoRix.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class ExtendedAutoExposure : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ExtendedAutoExposure));

        string IMigrationMetadata.Id
        {
            get { return "201710200702361_ExtendedAutoExposure"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            AddColumn("Indicator.SettingsInstrumentScanAutoExposures", "type", c => c.Int(nullable: false));
            Sql("UPDATE Indicator.SettingsInstrumentScanAutoExposures SET type=1 WHERE enable=1");
            DropColumn("Indicator.SettingsInstrumentScanAutoExposures", "enable");
        }

        public override void Down()
        {
            AddColumn("Indicator.SettingsInstrumentScanAutoExposures", "enable", c => c.Boolean(nullable: false));
            Sql("UPDATE Indicator.SettingsInstrumentScanAutoExposures SET enable=1 WHERE type<>0");
            DropColumn("Indicator.SettingsInstrumentScanAutoExposures", "type");
        }
    }
}
