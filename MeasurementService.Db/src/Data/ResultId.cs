/*
 * Two enums, result codes and shift directions, each with zero as Unknown.
 */
namespace MeasurementService.Db.Data
{
    public enum ResultId
    {
        Unknown = 0,
        NoMatch = 1,
        NegativeMatch = 2,
        PositiveMatch = 3,
        Failed = 4,
        SingleMatch = 5,
        MixMatch = 6,
        Ok = 7
    }

    public enum ResultShift
    {
        Unknown = 0,
        None = 1,
        Positive = 2,
        Negative = 3
    }
}
