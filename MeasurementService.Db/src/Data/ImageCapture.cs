/*
 * Maps one version of an image capture's settings and measured sizes to a row of the ImageCaptures
 * table. Every capture setting is nullable, so a version may record only the settings that capture
 * had. The table also carries CreatedDate, CreatedBy, UpdatedDate, UpdatedBy and UpdateCount; they
 * are not declared here, so they come from BaseModel.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DorriNo.Common.Db;

namespace MeasurementService.Db.Data
{
    /// <summary>
    /// A version of an image capture's metadata, keyed by (Id, Version); the image itself is a
    /// blob at Path. Quantities are stored in the unit their name gives.
    /// </summary>
    public class ImageCapture : BaseModel
    {
        /// <summary>
        /// The database does not generate this value: the caller supplies the Id, and every version
        /// of the same capture repeats it.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string Id { get; set; }

        [Key]
        [Column(Order = 1)]
        public int Version { get; set; }

        public ImageCaptureState State { get; set; }

        public string Tag { get; set; }

        public string Path { get; set; }

        public string Filename { get; set; }

        public string Notes { get; set; }

        public DateTime? CaptureTime { get; set; }

        public double? CaptureHeightMillimetres { get; set; }

        public double? LeftMetres { get; set; }

        public double? LeftOffsetMetres { get; set; }

        public double? TopMetres { get; set; }

        public double? TopOffsetMetres { get; set; }

        public double? CaptureWidthMillimetres { get; set; }

        public double? CurrentMilliamps { get; set; }

        public string FocalSpot { get; set; }

        /// <summary>
        /// TimeSpan properties become time(7) columns. In SQL Server these hold only values under
        /// one day, so longer periods cannot be stored in them.
        /// </summary>
        public TimeSpan? IntegrationPeriod { get; set; }

        public double? NoiseReduction { get; set; }

        public int? OversampleRate { get; set; }

        public double? PotentialKilovolts { get; set; }

        public int? PulseCount { get; set; }

        public double? Resolution { get; set; }

        public TimeSpan? ActualScanTime { get; set; }

        public TimeSpan? ShotTime { get; set; }

        public int? VerticalPixels { get; set; }

        public int? HorizontalPixels { get; set; }

        public double? PixelHeightMillimetres { get; set; }

        public double? PixelWidthMillimetres { get; set; }

        public TimeSpan? RequestedScanTime { get; set; }
    }
}
