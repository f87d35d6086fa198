/*
 * States of an image capture; Deleted uses bit 30, which is 1073741824.
 */
namespace MeasurementService.Db.Data
{
    public enum ImageCaptureState
    {
        Inactive = 0,
        Active = 1,
        Deleted = 1 << 30
    }
}
