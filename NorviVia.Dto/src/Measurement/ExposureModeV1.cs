/*
 * Exposure setting, auto or manual, with Unknown as the zero default.
 */
namespace NorviVia.Dto.Measurement
{
    public enum ExposureModeV1
    {
        Unknown = 0,
        Auto = 1,
        Manual = 2
    }
}
