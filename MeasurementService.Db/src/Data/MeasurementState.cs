/*
 * States of a stored measurement; Deleted uses bit 30 (1073741824), as ImageCaptureState.Deleted
 * does.
 */
namespace MeasurementService.Db.Data
{
    public enum MeasurementState
    {
        Inactive = 0,
        Active = 1,
        Deleted = 1 << 30
    }
}
