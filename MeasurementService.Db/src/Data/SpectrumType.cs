/*
 * Roles of the three spectra MeasurementData references: background, foreground and processed.
 */
namespace MeasurementService.Db.Data
{
    public enum SpectrumType
    {
        Background = 0,
        Foreground = 1,
        ProcessedSpectrum = 2
    }
}
