using System;
using System.Data.Entity.Migrations;

namespace MeasurementService.Db.Migrations
{
    /// <summary>
    /// Stands for the migrations missing from this history: adds the columns that ReferenceSpectrums
    /// and MeasurementDeviceId drop or rename, with the types their Down gives them.
    /// </summary>
    public partial class MissingHistory : DbMigration
    {
        public override void Up()
        {
            AddColumn("Measurement.MeasurementResultMatches", "ReferenceSpectrumPeakPositions", c => c.String());
            AddColumn("Measurement.MeasurementResultMatches", "ReferenceSpectrumPeakAmplitudes", c => c.String());
            // MeasurementDeviceId renames InstrumentId to DeviceId, so it has the model's DeviceId type.
            AddColumn("Measurement.MeasurementDatas", "InstrumentId", c => c.String());
            AddColumn("Measurement.MeasurementDatas", "OriginalId", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("Measurement.MeasurementDatas", "OriginalId");
            DropColumn("Measurement.MeasurementDatas", "InstrumentId");
            DropColumn("Measurement.MeasurementResultMatches", "ReferenceSpectrumPeakAmplitudes");
            DropColumn("Measurement.MeasurementResultMatches", "ReferenceSpectrumPeakPositions");
        }
    }
}
