/*
 * Base for library file path providers: the constructor keeps the root folder in _libraryPath and
 * creates it when it is missing, so every path a subclass builds under it has an existing parent
 * folder.
 */
using System.IO.Abstractions;
using log4net;

namespace MeasurementService.Helpers
{
    internal abstract class AbstractLibraryFilePathProvider : ILibraryFilePathProvider
    {
        protected readonly string _libraryPath;

        protected AbstractLibraryFilePathProvider(IFileSystem fileSystem, ILog log, string libraryPath)
        {
            _libraryPath = libraryPath;

            if (!fileSystem.Directory.Exists(libraryPath))
            {
                log.Info($"Creating folder for cached libraries at {libraryPath}");
                fileSystem.Directory.CreateDirectory(libraryPath);
            }
        }

        public abstract string GetSpectraFilePath(string libraryId, string libraryTitle, int libraryVersion);
        public virtual string GetHeadFilePath(string libraryId, string libraryTitle, int libraryVersion)
        {
            // Default for layouts that have no head file; among the subclasses here, only
            // ExportForUpdateFilePathProvider overrides it.
            return null;
        }

        public abstract string GetSubstanceFilePath(string libraryId, string libraryTitle, int libraryVersion, string language);
    }
}
