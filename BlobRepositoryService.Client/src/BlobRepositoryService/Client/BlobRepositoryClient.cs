/*
 * Wraps the blob HTTP API so callers can read, write, copy and delete blobs by repository and
 * path, with optional GZip compression done on the client. Single reads load the whole body into
 * memory. Batch reads return a private enumerator that parses a framed binary stream one record at
 * a time. Byte, string and object writes become streams and go through the stream overload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using BlobRepositoryService.Dto;
using DorriNo.Common.Compression;
using Newtonsoft.Json;

namespace BlobRepositoryService.Client
{
    public class BlobRepositoryClient : IBlobRepositoryClient
    {
        /// <summary>
        /// The batch stream must start with these four characters and then this Int32 version, or
        /// the enumerator rejects it.
        /// </summary>
        private const string ProtocolName = "CDBR";
        private const int ProtocolVersion = 1;

        public IBlobApi _blobApi { get; set; }

        public BlobRepositoryClient(IBlobApi blobApi)
        {
            _blobApi = blobApi;
        }

        public async Task<byte[]> GetBlob(Repository repository, string path, bool decompress)
        {
            try
            {
                var result = await _blobApi.GetBlob(repository.ToString(), path);
                var content = await result.Content.ReadAsByteArrayAsync();
                if (decompress)
                    content = GZipHelper.Decompress(content);

                return content;
            }
            catch (System.Web.Http.HttpResponseException exception)
            {
                // A 404 yields null, which GetBlobAsString and GetBlobAsObject pass on as null or
                // default(T); any other status is rethrown.
                if (exception.Response.StatusCode == HttpStatusCode.NotFound) return null;

                throw;
            }
        }

        /// <summary>
        /// The enumerator reads the open response stream lazily, so the caller must dispose it to
        /// release the stream. The header is checked while it is built, so a bad header faults this
        /// task.
        /// </summary>
        public async Task<IEnumerator<BlobDto>> GetBlobs(Repository repository, IEnumerable<string> paths, bool decompress)
        {
            var httpResponseMessage = await _blobApi.GetBlobs(repository.ToString(), paths);
            var stream = await httpResponseMessage.Content.ReadAsStreamAsync();

            return new BlobEnumerator(stream, decompress);
        }

        /// <summary>
        /// After the header, each record is a Boolean flag, a length-prefixed path string, an Int32
        /// byte count and that many bytes. A false flag ends the sequence.
        /// </summary>
        private class BlobEnumerator : IEnumerator<BlobDto>
        {
            private readonly Stream stream;
            private readonly bool decompress;

            private readonly BinaryReader reader;
            private readonly byte[] buffer = new byte[1024];

            public BlobEnumerator(Stream stream, bool decompress)
            {
                this.stream = stream;
                this.decompress = decompress;
                reader = new BinaryReader(this.stream, Encoding.UTF8);

                // The reader decodes UTF-8, so this reads four characters rather than a fixed four
                // bytes.
                var protocolName = new string(reader.ReadChars(4));
                var protocolVersion = reader.ReadInt32();

                if (protocolName != ProtocolName) throw new Exception("Invalid protocol.");

                if (protocolVersion != ProtocolVersion) throw new Exception("Invalid protocol version.");
            }

            public BlobDto Current { get; private set; }

            private void ReadBlob()
            {
                var path = reader.ReadString();
                var length = reader.ReadInt32();

                // Decompression is per record, so each blob must have been compressed on its own.
                var bytes = reader.ReadBytes(length);

                Current = new BlobDto
                {
                    Bytes = decompress ? GZipHelper.Decompress(bytes) : bytes,
                    Path = path,
                };
            }

            /// <summary>
            /// Example: after the header, the values true, "a.txt", 3, three bytes and false make
            /// the first call return true with a three-byte blob, and the second call return false.
            /// </summary>
            public bool MoveNext()
            {
                var hasNext = reader.ReadBoolean();
                if (!hasNext) return false;

                ReadBlob();
                return true;
            }

            object IEnumerator.Current => Current;

            /// <summary>
            /// Disposing the BinaryReader also disposes the response stream.
            /// </summary>
            public void Dispose() => reader.Dispose();

            /// <summary>
            /// A network stream cannot be rewound; call GetBlobs again to reread.
            /// </summary>
            public void Reset() => throw new NotSupportedException();

        }
        public async Task<string> GetBlobAsString(Repository repository, string path, bool decompress,
            Encoding encoding)
        {
            var content = await GetBlob(repository, path, decompress);

            if (content == null) return null;

            // A null encoding falls back to UTF-8.
            return ToString(content, encoding ?? Encoding.UTF8);
        }

        public async Task<T> GetBlobAsObject<T>(Repository repository, string path, bool decompress)
        {
            var content = await GetBlob(repository, path, decompress);

            if (content == null) return default(T);
            
            return ToObject<T>(content);
        }

        /// <summary>
        /// The server is told whether the upload is already compressed, and overwrite is always
        /// sent as true.
        /// </summary>
        public async Task<bool> PutBlob(Stream blob, Repository repository, string path, bool precompress)
        {
            if (precompress) blob = GZipHelper.Compress(blob);

            return await _blobApi.PutBlob(blob, repository.ToString(), path, true, precompress);
        }

        public async Task<bool> PutBlob(byte[] blob, Repository repository, string path, bool precompress)
        {
            return await PutBlob(ToStream(blob), repository, path, precompress);
        }

        public async Task<bool> PutBlob(string blob, Repository repository, string path, bool precompress)
        {
            return await PutBlob(ToStream(blob), repository, path, precompress);
        }

        /// <summary>
        /// A string argument binds to the string overload and is sent as raw text, not as a JSON
        /// string.
        /// </summary>
        public async Task<bool> PutBlob(object blob, Repository repository, string path, bool precompress)
        {
            return await PutBlob(ToStream(blob), repository, path, precompress);
        }

        public async Task CopyBlobs(Repository target, Repository source, IDictionary<string, string> pathMap, bool decompress = false, bool overwrite = true)
        {
            // The decompress flag is sent as the API's precompressed query value.
            await _blobApi.CopyFrom(target.ToString(), source.ToString(), pathMap, overwrite, decompress);
        }

        public async Task DeleteBlob(Repository repository, string path)
        {
            await _blobApi.DeleteBlob(repository.ToString(), path);
        }

        public static Stream ToStream(byte[] bytes) => new MemoryStream(bytes);

        public static Stream ToStream(string s) => ToStream(s, Encoding.UTF8);

        public static Stream ToStream(string s, Encoding encoding) => ToStream(encoding.GetBytes(s));

        public static Stream ToStream(object o) => ToStream(JsonConvert.SerializeObject(o));

        public static string ToString(byte[] bytes) => ToString(bytes, Encoding.UTF8);

        public static string ToString(byte[] bytes, Encoding encoding) => encoding.GetString(bytes);

        /// <summary>
        /// Expects UTF-8 JSON, the same encoding that ToStream(object) writes.
        /// </summary>
        public static T ToObject<T>(byte[] bytes) =>
            JsonConvert.DeserializeObject<T>(ToString(bytes));
    }
}
