/*
 * Names export files in the library root by library title alone: spectra go to "<title>.json" and
 * substance info goes to "<title>_action_info_<language>.json". Id and version are ignored, and
 * the inherited head path stays null.
 */
using System.IO;
using System.IO.Abstractions;
using log4net;

namespace MeasurementService.Helpers
{
    internal class ExportLibraryFilePathProvider : AbstractLibraryFilePathProvider
    {
        public ExportLibraryFilePathProvider(IFileSystem fileSystem, ILog log, string libraryPath)
            : base(fileSystem, log, libraryPath)
        {
        }

        public override string GetSpectraFilePath(string libraryId, string libraryTitle, int libraryVersion)
        {
            return Path.Combine(_libraryPath, libraryTitle + ".json");
        }

        public override string GetSubstanceFilePath(string libraryId, string libraryTitle, int libraryVersion, string language)
        {
            return Path.Combine(_libraryPath, $"{libraryTitle}_action_info_{language}.json");
        }
    }
}
