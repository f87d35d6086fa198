/*
 * Lists the aggregation states a measured substance can have, with zero as Unknown.
 */
namespace MeasurementService.Db.Data
{
    public enum AggregationState
    {
        Unknown = 0,
        Liquid = 1,
        Gas = 2,
        Solid = 3,
        Other = 4
    }
}
