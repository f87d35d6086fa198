namespace MeasurementService
{
    /// <summary>
    /// The regulatory types the library export names (MapperConfig.LibraryExport); SubstanceData.RegulatoryType
    /// holds the number.
    /// </summary>
    public enum RegulatoryType
    {
        UnClassified,
        Controlled,
        Restricted
    }
}
