/*
 * Names the files for sending a library to an instrument, in the library root:
 * "<id>.<version>.json" for spectra and "<id>.<version>.<language>.json" for substances. The
 * interface overrides drop the title and delegate to title-free overloads, which callers holding
 * only an id and a version can call directly. The inherited head path stays null.
 */
using System.IO;
using System.IO.Abstractions;
using log4net;

namespace MeasurementService.Helpers
{
    internal class SendToInstrumentLibraryFilePathProvider : AbstractLibraryFilePathProvider
    {
        public SendToInstrumentLibraryFilePathProvider(IFileSystem fileSystem, ILog log, string libraryPath)
            : base(fileSystem, log, libraryPath)
        {
        }

        public string GetSpectraFilePath(string libraryId, int libraryVersion)
        {
            // Example: id "lib1" with version 4 gives <root>/lib1.4.json.
            return Path.Combine(_libraryPath, $"{libraryId}.{libraryVersion}.json");
        }

        public override string GetSpectraFilePath(string libraryId, string libraryTitle, int libraryVersion)
        {
            return GetSpectraFilePath(libraryId, libraryVersion);
        }

        public string GetSubstanceFilePath(string libraryId, int libraryVersion, string language)
        {
            return Path.Combine(_libraryPath, $"{libraryId}.{libraryVersion}.{language}.json");
        }

        public override string GetSubstanceFilePath(string libraryId, string libraryTitle, int libraryVersion, string language)
        {
            return GetSubstanceFilePath(libraryId, libraryVersion, language);
        }
    }
}
