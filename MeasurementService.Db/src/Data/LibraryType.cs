/*
 * Names the kind of a library, with DorriNo as the zero value.
 */
namespace MeasurementService.Db.Data
{
    public enum LibraryType
    {
        DorriNo = 0,
        NorviViaLocal = 1,
        NorviViaFactory = 2,
    }
}
