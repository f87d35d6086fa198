/*
 * Holds one image capture record as a flat set of settable properties: identity and version, notes
 * and content type, capture time and geometry, exposure settings and pixel dimensions. Every
 * numeric property except Version is nullable, so an absent reading stays null instead of
 * defaulting to zero.
 */
using System;
using WebAppGatewayApi.Converters;

namespace WebAppGatewayApi.ImageCapture.Dto
{
  public class ImageCaptureWebDto
  {
    public string Id { get; set; }
    public int Version { get; set; }
    public string Tag { get; set; }

    public string Notes { get; set; }
    public string ContentType { get; set; }
    /// <summary>
    /// When this class is serialized or deserialized with Newtonsoft.Json, this value goes through
    /// NoTimeZoneDateTimeFormatter rather than the library's default date handling; other JSON
    /// serializers ignore this attribute.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(NoTimeZoneDateTimeFormatter))]
    public DateTime? CaptureTime { get; set; }
    public double? CaptureHeightMillimetres { get; set; }
    public double? LeftMetres { get; set; }
    public double? LeftOffsetMetres { get; set; }
    public double? TopMetres { get; set; }
    public double? TopOffsetMetres { get; set; }
    public double? CaptureWidthMillimetres { get; set; }

    public double? CurrentMilliamps { get; set; }
    public int? IntegrationPeriodMilliseconds { get; set; }
    public double? NoiseReduction { get; set; }
    public int? OversampleRate { get; set; }
    public double? PotentialKilovolts { get; set; }
    public int? PulseCount { get; set; }
    public double? Resolution { get; set; }
    public double? ShotTimeSeconds { get; set; }
    public int? VerticalPixels { get; set; }
    public int? HorizontalPixels { get; set; }

    public double? PixelHeightMillimetres { get; set; }

    public double? PixelWidthMillimetres { get; set; }
  }
}
