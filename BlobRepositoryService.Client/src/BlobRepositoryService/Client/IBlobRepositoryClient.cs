/*
 * Lists the client operations, with blobs addressed by Repository and path. The default arguments
 * declared here apply only to calls made through this interface, because the implementation
 * repeats only some of them. The enumerator from GetBlobs holds a live response stream, so the
 * caller disposes it.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using BlobRepositoryService.Dto;

namespace BlobRepositoryService.Client
{
    public interface IBlobRepositoryClient
    {
        Task<byte[]> GetBlob(Repository repository, string path, bool decompress = false);
        Task<IEnumerator<BlobDto>> GetBlobs(Repository repository, IEnumerable<string> paths, bool decompress);
        /// <summary>
        /// A null encoding means UTF-8.
        /// </summary>
        Task<string> GetBlobAsString(Repository repository, string path, bool decompress, Encoding encoding = null);
        Task<T> GetBlobAsObject<T>(Repository repository, string path, bool decompress = false);

        Task<bool> PutBlob(Stream blob, Repository repository, string path, bool precompress = false);

        Task<bool> PutBlob(byte[] blob, Repository repository, string path, bool precompress = false);
        Task<bool> PutBlob(string blob, Repository repository, string path, bool precompress = false);
        Task<bool> PutBlob(object blob, Repository repository, string path, bool precompress = false);
        Task CopyBlobs(Repository target, Repository source, IDictionary<string, string> pathMap, bool decompress = false, bool overwrite = true);

        Task DeleteBlob(Repository repository, string path);
    }
}
