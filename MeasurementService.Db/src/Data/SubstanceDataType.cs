/*
 * Kinds of substance data; PersistableSubstanceDataTypeCollection stores these member names as
 * text.
 */
namespace MeasurementService.Db.Data
{
    public enum SubstanceDataType
    {
        Ghs = 0,
        Custom = 1
    }
}
