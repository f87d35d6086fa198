/*
 * Contract for packing files and in-memory named buffers into one archive that is returned as a
 * stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace DorriNo.Zipping {
    public interface IZipper {
        Task<Stream> Zip(IEnumerable<string> filePaths, IEnumerable<NamedBuffer> namedBuffers = null);
    }
}
