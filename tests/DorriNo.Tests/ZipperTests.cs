/*
 * Builds two files in a fresh temp folder, one of them in a subfolder, and checks that Zipper and
 * TarGZipper archive them under paths relative to that folder together with an in-memory
 * NamedBuffer, reading the results back with ZipArchive and SharpZipLib's tar and gzip streams.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DorriNo.Zipping;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using Xunit;

namespace DorriNo.Tests
{
    public class ZipperTests
    {
        private static string MakeFiles(out string[] paths)
        {
            // A random folder name keeps test runs from sharing files, and the folder is returned
            // as the root that the zippers take off each path.
            var root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            paths = new[] { Path.Combine(root, "a.txt"), Path.Combine(root, "sub", "b.txt") };
            File.WriteAllText(paths[0], "first");
            File.WriteAllText(paths[1], "second");
            return root;
        }

        [Fact]
        public async System.Threading.Tasks.Task ZipHoldsFilesRelativeToRootAndNamedBuffers()
        {
            var root = MakeFiles(out var paths);
            // Each path is passed twice, and the three expected names show that the zip holds each
            // file once.
            var stream = await new Zipper(new FileSystem(), root).Zip(paths.Concat(paths), new[] { new NamedBuffer("extra.json", "{}") });
            using (var archive = new ZipArchive(stream))
            {
                // Separators are turned into '/' and the names are sorted, so the check depends on
                // neither the platform nor the entry order.
                var names = archive.Entries.Select(e => e.FullName.Replace('\\', '/')).OrderBy(n => n).ToList();
                Assert.Equal(new[] { "a.txt", "extra.json", "sub/b.txt" }, names);
                using (var reader = new StreamReader(archive.Entries.Single(e => e.Name == "b.txt").Open()))
                    Assert.Equal("second", reader.ReadToEnd());
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task TarGzHoldsFilesAndNamedBuffers()
        {
            var root = MakeFiles(out var paths);
            var stream = await new TarGZipper(new FileSystem(), root).Zip(paths, new[] { new NamedBuffer("extra.json", "{}") });
            var contents = new Dictionary<string, string>();
            using (var tar = new TarInputStream(new GZipInputStream(stream)))
            {
                TarEntry entry;
                while ((entry = tar.GetNextEntry()) != null)
                {
                    var buffer = new MemoryStream();
                    tar.CopyEntryContents(buffer);
                    contents[entry.Name.Replace('\\', '/')] = Encoding.UTF8.GetString(buffer.ToArray());
                }
            }
            // Tar entry names carry a leading "./" before the root-relative path, and the buffer's
            // name does too.
            Assert.Equal("first", contents["./a.txt"]);
            Assert.Equal("second", contents["./sub/b.txt"]);
            Assert.Equal("{}", contents["./extra.json"]);
        }
    }
}
