/*
 * Operation kinds start at 1, so an unset zero matches no member.
 */
namespace MeasurementService.Db.Data
{
    public enum MeasurementType
    {
        RamanSpectrum = 1,
        Identify = 2,
        Verify = 3,
        Calibrate = 4,
        AddNewSubstance = 5,
        Screen = 6,
        RecordObsolete = 1000000
    }
}
