/*
 * Builds a zip archive in memory from files opened through an injected file system and from named
 * buffers, compressing each entry at the optimal level. File paths are mapped to entry names
 * relative to the configured root by the same rules as the tar variant. Buffer names are used
 * exactly as given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace DorriNo.Zipping {
    public class Zipper : IZipper {
        private readonly string _directoryRoot;

        private readonly IFileSystem _fileSystem;

        public Zipper(IFileSystem fileSystem, string directoryRoot) {
            _fileSystem = fileSystem;
            _directoryRoot = directoryRoot;
        }

        public async Task<Stream> Zip(IEnumerable<string> filePaths, IEnumerable<NamedBuffer> namedBuffers = null) {
            var outStream = new MemoryStream();
            // The final true leaves outStream open when the archive is disposed, which writes the
            // central directory. The stream is then rewound and returned.
            using (var archive = new ZipArchive(outStream, ZipArchiveMode.Create, true)) {
                // Duplicate paths are dropped before any file is opened, so each file is added
                // once.
                foreach (var filePath in filePaths.Distinct()) {
                    using (var fileStream = _fileSystem.File.Open(filePath, FileMode.Open)) {
                        var name = filePath;

                        // Under root /data, /data/logs/a.txt becomes logs/a.txt. An outside path
                        // containing a colon keeps only its file name, and any other path stays
                        // unchanged.
                        if (name.StartsWith(_directoryRoot)) {
                            name = name.Substring(_directoryRoot.Length).TrimStart('/', '\\');
                        } else if (name.Contains(":")) {
                            name = Path.GetFileName(filePath);
                        }

                        var archiveEntry = archive.CreateEntry(name, CompressionLevel.Optimal);
                        // In create mode only one entry stream may be open at a time, so each one
                        // is disposed before the next CreateEntry.
                        using (var zipStream = archiveEntry.Open()) {
                            await fileStream.CopyToAsync(zipStream);
                        }
                    }
                }

                if (namedBuffers != null) {
                    foreach (var namedBuffer in namedBuffers) {
                        var archiveEntry = archive.CreateEntry(namedBuffer.Name, CompressionLevel.Optimal);
                        using (var zipStream = archiveEntry.Open()) {
                            await zipStream.WriteAsync(namedBuffer.Buffer, 0, namedBuffer.Buffer.Length);
                        }
                    }
                }
            }

            outStream.Position = 0;
            return outStream;
        }
    }
}
