/*
 * Describes one image capture: its identity and file location, its geometry as Distance values,
 * and its acquisition settings. Current, Potential and Distance come from the common types
 * namespace imported above; the other settings use nullable primitives.
 */
using DorriNo.Common.Types;
using System;
using Distance = DorriNo.Common.Types.Distance;

namespace MeasurementService.Dto
{
    public class ImageCaptureDto
    {
        public string Id { get; set; }
        public int Version { get; set; }
        public string Tag { get; set; }
        public string Path { get; set; }
        public string Filename { get; set; }
        public string Notes { get; set; }

        /// <summary>
        /// Nullable, so a capture record can omit its time; ImageCaptureInfoDto.CaptureTime cannot.
        /// </summary>
        public DateTime? CaptureTime { get; set; }
        /// <summary>
        /// Distance here is the DorriNo.Common.Types type named by the using alias above, whatever
        /// other Distance types are in scope.
        /// </summary>
        public Distance CaptureHeight { get; set; }
        public Distance Left { get; set; }
        public Distance LeftOffset { get; set; }
        public Distance Top { get; set; }
        public Distance TopOffset { get; set; }
        public Distance CaptureWidth { get; set; }
        public Current Current { get; set; }
        public string FocalSpot { get; set; }
        /// <summary>
        /// Nullable settings like this one hold null when not given, which keeps them distinct from
        /// a real zero.
        /// </summary>
        public TimeSpan? IntegrationPeriod { get; set; }
        public double? NoiseReduction { get; set; }
        public int? OversampleRate { get; set; }
        public Potential Potential { get; set; }
        public int? PulseCount { get; set; }
        public double? Resolution { get; set; }
        public TimeSpan? ActualScanTime { get; set; }
        public TimeSpan? ShotTime { get; set; }
        /// <summary>
        /// Pixel counts are whole numbers here, while PixelHeight and PixelWidth give sizes as
        /// Distance.
        /// </summary>
        public int? VerticalPixels { get; set; }
        public int? HorizontalPixels { get; set; }
        public Distance PixelHeight { get; set; }
        public Distance PixelWidth { get; set; }
        public TimeSpan? RequestedScanTime { get; set; }

    }
}
