/*
 * Exposure mode stored with measurement data: automatic, manual, or zero for Unknown.
 */
namespace MeasurementService.Db.Data
{
    public enum ExposureMode
    {
        Unknown = 0,
        Auto = 1,
        Manual = 2
    }
}
