/*
 * Names a choice between old and new calibration, with zero as the Unknown default.
 */
namespace MeasurementService.Db.Data
{
    public enum CalibrateDecision
    {
        Unknown = 0,
        OldCalibration = 1,
        NewCalibration = 2,
    }

}
