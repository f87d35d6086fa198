/*
 * Declares the blob service routes for RestEase, which builds the implementation from the
 * attributes. Path arguments fill URL segments, Body arguments become the request content and
 * Query arguments go into the query string. GetBlobs and CopyFrom both POST to the same repository
 * route and differ by body and the source query.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using RestEase;

namespace BlobRepositoryService.Client
{
    public interface IBlobApi
    {
        [Get("api/blobs/data/{repository}/{path}")]
        Task<HttpResponseMessage> GetBlob([Path] string repository, [Path] string path);

        [Post("api/blobs/data/{repository}")]
        Task<HttpResponseMessage> GetBlobs([Path] string repository, [Body] IEnumerable<string> paths);

        [Post("api/blobs/data/{repository}/{path}")]
        Task<bool> PutBlob([Body] Stream blob, [Path] string repository, [Path] string path, [Query] bool overwrite, [Query] bool precompressed);
        
        [Delete("api/blobs/data/{repository}/{path}")]
        Task DeleteBlob([Path] string repository, [Path] string path);

        [Post("api/blobs/data/{repository}")]
        Task CopyFrom([Path] string repository, [Query] string source, [Body] IDictionary<string, string> pathMap, [Query] bool overwrite = true, [Query] bool precompressed = false);
    }
}
