/*
 * Declares how paths are resolved for a library version's spectra, head and per-language substance
 * files.
 */
namespace MeasurementService.Helpers
{
    internal interface ILibraryFilePathProvider
    {
        string GetSpectraFilePath(string libraryId, string libraryTitle, int libraryVersion);

        string GetHeadFilePath(string libraryId, string libraryTitle, int libraryVersion);

        string GetSubstanceFilePath(string libraryId, string libraryTitle, int libraryVersion, string language);
    }
}
