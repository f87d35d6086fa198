namespace MeasurementService
{
    /// <summary>
    /// The regulatory types the library export names (MapperConfig.3); SubstanceData.RegulatoryType
    /// holds the number.
    /// </summary>
    public enum RegulatoryType
    {
        UnClassified,
        Controlled,
        Restricted
    }
}
