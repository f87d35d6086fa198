/*
 * Lays out a library export in three subfolders under the library root: spectra, substances and
 * heads. The constructor creates each subfolder after the base constructor has created the root.
 * File names come only from the library id and the language, with the numeric prefixes 100, 200
 * and 300. Title and version are ignored, so every version of one library maps to the same file.
 */
using System.IO;
using System.IO.Abstractions;
using log4net;

namespace MeasurementService.Helpers
{
    internal class ExportForUpdateFilePathProvider: AbstractLibraryFilePathProvider
    {
        protected readonly string _spectraPath;
        protected readonly string _substancesPath;
        protected readonly string _headsPath;

        private readonly IFileSystem _fileSystem;

        public ExportForUpdateFilePathProvider(IFileSystem fileSystem, ILog log, string libraryPath)
            : base(fileSystem, log, libraryPath)
        {
            // Must be assigned before the CreateSubFolder calls, which read this field; if the
            // order were reversed, the first call would throw NullReferenceException.
            _fileSystem = fileSystem;

            _spectraPath = CreateSubFolder(log, libraryPath, "spectra");
            _substancesPath = CreateSubFolder(log, libraryPath, "substances");
            _headsPath = CreateSubFolder(log, libraryPath, "heads");
        }

        private string CreateSubFolder(ILog log, string libraryPath, string contents)
        {
            string path = Path.Combine(libraryPath, contents);
            if (!_fileSystem.Directory.Exists(path))
            {
                log.Info($"Creating folder for {contents} at {path}");
                _fileSystem.Directory.CreateDirectory(path);
            }

            return path;
        }

        public override string GetSpectraFilePath(string libraryId, string libraryTitle, int libraryVersion)
        {
            // Example: id "abc" gives <root>/spectra/200-abc.json.
            return Path.Combine(_spectraPath, $"200-{libraryId}.json");
        }

        public override string GetHeadFilePath(string libraryId, string libraryTitle, int libraryVersion)
        {
            return Path.Combine(_headsPath, $"300-{libraryId}.head.json");
        }

        public override string GetSubstanceFilePath(string libraryId, string libraryTitle, int libraryVersion, string language)
        {
            return Path.Combine(_substancesPath, $"100-{libraryId}_{language}.json");
        }
    }
}
