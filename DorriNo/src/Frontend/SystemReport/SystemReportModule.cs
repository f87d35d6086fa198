/*
 * Base class for report modules. A subclass names its archive folder through PathInArchive and
 * implements GenerteReport, using the static helpers to add a file, a byte array or a directory's
 * files as zip entries. The helpers read the disk through System.IO, not through the injected
 * fileSystem.
 */
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace DorriNo.StandaloneApp.Frontend.SystemReport
{
    public abstract class SystemReportModule : ISystemReportModule
    {
        protected abstract string PathInArchive { get; }

        protected readonly IFileSystem fileSystem;

        protected SystemReportModule(IFileSystem fileSystem = null)
        {
            this.fileSystem = fileSystem;
        }

        public abstract Task GenerteReport(ZipArchive archive, CancellationToken ct);

        protected static void ZipFile(string fileName, string pathInZipFile, ZipArchive archive)
        {
            archive.CreateEntryFromFile(fileName, pathInZipFile);
        }

        protected static void ZipStream(byte[] bytes, string pathInZipFile, ZipArchive archive)
        {
            // Disposing the entry stream finishes writing that entry.
            using (var file = archive.CreateEntry(pathInZipFile).Open())
            {
                file.Write(bytes, 0, bytes.Length);
            }
        }

        protected static void ZipDirectory(
            string dir,
            string pathInZipFile,
            ZipArchive archive,
            string searchPattern = "*")
        {
            var directoryInfo = new DirectoryInfo(dir);
            // Only the top level of dir is searched. Each match becomes "pathInZipFile/name", so
            // app.log under "Logs" becomes "Logs/app.log".
            foreach (var file in directoryInfo.GetFiles(searchPattern))
            {
                archive.CreateEntryFromFile(file.FullName, $"{pathInZipFile}/{file.Name}");
            }
        }
    }
}
