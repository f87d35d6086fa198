/*
 * Reshapes the measurement data table. Up renames the instrument id column to device id, adds a
 * serial-number text column and drops the original id column. Down reverses each step.
 */
using System;
using System.Data.Entity.Migrations;

namespace MeasurementService.Db.Migrations
{
    public partial class MeasurementDeviceId : DbMigration
    {
        public override void Up()
        {
            RenameColumn("Measurement.MeasurementDatas", "InstrumentId", "DeviceId");
            AddColumn("Measurement.MeasurementDatas", "DeviceSerialNumber", c => c.String());
            // Dropping this column discards its values.
            DropColumn("Measurement.MeasurementDatas", "OriginalId");
        }
        
        public override void Down()
        {
            RenameColumn("Measurement.MeasurementDatas", "DeviceId", "InstrumentId");
            // The column comes back empty on rollback, so the values dropped in Up are not
            // restored.
            AddColumn("Measurement.MeasurementDatas", "OriginalId", c => c.String());
            DropColumn("Measurement.MeasurementDatas", "DeviceSerialNumber");
        }
    }
}
