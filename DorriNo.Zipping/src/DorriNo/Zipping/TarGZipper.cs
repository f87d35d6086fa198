/*
 * Builds a gzip-compressed tar archive in memory from files read through an injected file system
 * and from named buffers. Zip maps each path to an entry name relative to the configured root,
 * then hands every entry to WriteToTarStream. WriteToTarStream first emits any missing parent
 * directory entries and then writes the file header and data. A set of directory names, shared
 * across the whole call, keeps each directory entry to a single write, and every entry gets the
 * same mode and owner through SetPermissions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using System.IO.Abstractions;

namespace DorriNo.Zipping {
    public class TarGZipper : IZipper {
        private readonly string _directoryRoot;

        private readonly IFileSystem _fileSystem;

        public TarGZipper(IFileSystem fileSystem, string directoryRoot) {
            _fileSystem = fileSystem;
            _directoryRoot = directoryRoot;
        }

        public async Task<Stream> Zip(IEnumerable<string> filePaths, IEnumerable<NamedBuffer> namedBuffers = null) {
            var outStream = new MemoryStream();

            // Directory names already written. File entries and buffer entries share this set, so
            // a directory is emitted only once per archive.
            var entries = new HashSet<string>();

            // Neither wrapper owns its inner stream, so disposing them flushes the tar trailer and
            // the gzip footer without closing outStream. That lets outStream be rewound and
            // returned. The tar stream, being the inner using, is disposed first.
            using (var gzoStream = new GZipOutputStream(outStream) {
                    IsStreamOwner = false
            })
            using (var tarStream = new TarOutputStream(gzoStream) {
                    IsStreamOwner = false
            }) {
                foreach (var filePath in filePaths.Distinct()) {
                    var buffer = await GetFileAsBuffer(filePath);

                    var name = filePath;

                    // Example: with root /data, /data/logs/a.txt becomes logs/a.txt. A path
                    // outside the root that contains a colon, such as a drive-letter path, keeps
                    // only its file name, and any other path is kept whole.
                    if (name.StartsWith(_directoryRoot)) {
                        name = name.Substring(_directoryRoot.Length).TrimStart('/', '\\');
                    } else if (name.Contains(":")) {
                        name = Path.GetFileName(filePath);
                    }

                    WriteToTarStream(tarStream, entries, "./" + name, buffer);
                }

                if (namedBuffers != null) {
                    foreach (var namedBuffer in namedBuffers) {
                        WriteToTarStream(tarStream, entries, "./" + namedBuffer.Name, namedBuffer.Buffer);
                    }
                }
            }

            outStream.Position = 0;
            return outStream;
        }

        private void WriteParentDirectoryToTarStream(
                TarOutputStream stream,
                ISet<string> entries,
                string name
        ) {
            // Recurses from the deepest parent upward but writes on the way back out, so outer
            // directories come before inner ones. Example: ./logs/a.txt adds ./logs, then
            // recursing on ./logs adds ., and the writes come out as ./ followed by ./logs/. A
            // name with no slash, or with only a leading one, has no parent to add.
            var index = name.LastIndexOf('/');

            if (index > 0) {
                var directoryName = name.Substring(0, index);

                if (entries.Add(directoryName)) {
                    WriteParentDirectoryToTarStream(stream, entries, directoryName);

                    // Directory entries keep their trailing slash and carry no data.
                    var tarEntry = TarEntry.CreateTarEntry(name.Substring(0, index + 1));
                    SetPermissions(tarEntry);

                    stream.PutNextEntry(tarEntry);
                    stream.CloseEntry();
                }
            }
        }

        private static void SetPermissions(TarEntry tarEntry) {
            // Octal 775 parses to 509, which gives read, write and execute to owner and group and
            // read and execute to others. Files and directories all get this mode and owner 1000.
            tarEntry.TarHeader.Mode = Convert.ToInt32("775", 8);
            tarEntry.TarHeader.UserId = 1000;
            tarEntry.TarHeader.UserName = "default";
            tarEntry.TarHeader.GroupId = 1000;
            tarEntry.TarHeader.GroupName = "default";
        }

        private void WriteToTarStream(TarOutputStream stream, ISet<string> entries, string name, byte[] data) {
            // TAR stream requires Unix-style path delimiters.
            name = name.Replace('\\', '/');

            // Explicitly add an entry for every parent directory, since some
            //     extractors do not create the hierarchy of entries if it is not
            //     present in the archive.
            WriteParentDirectoryToTarStream(stream, entries, name);

            var tarEntry = TarEntry.CreateTarEntry(name);
            SetPermissions(tarEntry);
            // PutNextEntry writes the size into the header, so it has to be set before that call.
            tarEntry.Size = data.Length;
            stream.PutNextEntry(tarEntry);
            stream.Write(data, 0, data.Length);
            stream.CloseEntry();
        }

        /// <summary>
        /// The whole file is held in memory so that WriteToTarStream can take the entry size from
        /// the array length before writing any data.
        /// </summary>
        private async Task<byte[]> GetFileAsBuffer(string path) {
            using (var stream = _fileSystem.File.OpenRead(path)) {
                var byteArray = new byte[stream.Length];
                await stream.ReadAsync(byteArray, 0, (int) stream.Length);

                return byteArray;
            }
        }
    }
}
