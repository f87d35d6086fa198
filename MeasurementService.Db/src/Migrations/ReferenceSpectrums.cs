/*
 * Gives each measurement result an optional link to a spectrum row through a new indexed integer
 * foreign key. It also removes the peak position and amplitude text columns from result matches.
 * Down re-adds those columns and then removes the link in reverse order.
 */
using System;
using System.Data.Entity.Migrations;

namespace MeasurementService.Db.Migrations
{
    public partial class ReferenceSpectrums : DbMigration
    {
        public override void Up()
        {
            AddColumn("Measurement.MeasurementResults", "ScreenMixturesSpectrum_Id", c => c.Int());
            CreateIndex("Measurement.MeasurementResults", "ScreenMixturesSpectrum_Id");
            AddForeignKey("Measurement.MeasurementResults", "ScreenMixturesSpectrum_Id", "Measurement.Spectra", "Id");
            // The stored peak data is lost here, and rolling back cannot bring it back.
            DropColumn("Measurement.MeasurementResultMatches", "ReferenceSpectrumPeakPositions");
            DropColumn("Measurement.MeasurementResultMatches", "ReferenceSpectrumPeakAmplitudes");
        }
        
        public override void Down()
        {
            AddColumn("Measurement.MeasurementResultMatches", "ReferenceSpectrumPeakAmplitudes", c => c.String());
            AddColumn("Measurement.MeasurementResultMatches", "ReferenceSpectrumPeakPositions", c => c.String());
            // The key is dropped before the index and column it relies on.
            DropForeignKey("Measurement.MeasurementResults", "ScreenMixturesSpectrum_Id", "Measurement.Spectra");
            DropIndex("Measurement.MeasurementResults", new[] { "ScreenMixturesSpectrum_Id" });
            DropColumn("Measurement.MeasurementResults", "ScreenMixturesSpectrum_Id");
        }
    }
}
