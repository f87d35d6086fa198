/*
 * Packs files and named buffers into a ZIP or tar-gzip archive chosen by media type, optionally
 * encrypts it, and wraps the result as an HTTP file download. The constructor builds one encrypter
 * and one zipper per supported media type, and the zippers share the injected file system and the
 * configured temp path. CreateStreamContent looks up the zipper, zips, optionally encrypts, then
 * sets the content type and attachment headers.
 */
using DorriNo.Encryption;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Configuration;
using System.Collections.Generic;
using DorriNo.Zipping;
using DorriNo.Common.Autofac;
using System.IO.Abstractions;
using System;
using System.IO;

namespace MeasurementService.Services.Private
{
    /// <summary>
    /// Service to create archives over serveral files.
    /// </summary>
    [InstancePerDependency]
    public class ArchivingService : IArchivingService
    {
        /// <summary>
        /// Media type for ZIP.
        /// </summary>
        private const string ApplicationZip = "application/zip";

        /// <summary>
        /// Media type for GZIP.
        /// </summary>
        private const string ApplicationGzip = "application/gzip";

        /// <summary>
        /// Meida type for encryption.
        /// </summary>
        private const string ApplicationPgpEncrypted = "application/pgp-encrypted";

        /// <summary>
        /// Extension for encrypted files.
        /// </summary>
        private const string Gpg = "gpg";

        /// <summary>
        /// The encrypter to encrypt archives.
        /// </summary>
        private readonly IEncrypter _encrypter;

        /// <summary>
        /// Dictionary of archivers for each mediaType.
        /// </summary>
        private readonly Dictionary<string, IZipper> _zippers;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fileSystem">Abstraction of filesystem.</param>
        public ArchivingService(IFileSystem fileSystem)
        {
            _encrypter = EncrypterFactory.Create(fileSystem);
            // The temp path is read once per instance from app settings and handed to both
            // zippers; a missing key yields null.
            var tempPath = ConfigurationManager.AppSettings["libraryTempPath"];
            // Keys are the exact media type strings callers must pass; the default string comparer
            // makes lookup case-sensitive.
            _zippers = new Dictionary<string, IZipper>
            {
                {ApplicationZip, new Zipper(fileSystem, tempPath)},
                {ApplicationGzip, new TarGZipper(fileSystem, tempPath)}
            };
        }

        /// <inheritdoc/>
        public async Task<StreamContent> CreateStreamContent(string mediaType, IEnumerable<string> filePaths, 
            IEnumerable<NamedBuffer> namedBuffers = null, bool encrypt = false, string fileName = null)
        {
            if (!_zippers.TryGetValue(mediaType, out var zipper))
            {
                // The message lists every accepted key, here application/zip and application/gzip.
                throw new ArgumentOutOfRangeException(nameof(mediaType), mediaType,
                    $"Accepted values are: {string.Join(", ", _zippers.Keys)}");
            }

            Stream streamToCopy = await zipper.Zip(filePaths, namedBuffers);

            // When encrypting, both the body and the content type switch to the PGP form, so the
            // client sees application/pgp-encrypted instead of the archive type.
            var content = new StreamContent(encrypt ? _encrypter.Encrypt(streamToCopy) : streamToCopy)
            {
                Headers = { ContentType = new MediaTypeHeaderValue(encrypt? ApplicationPgpEncrypted : mediaType) }
            };

            // With encryption the name gets a .gpg suffix, e.g. data.zip becomes data.zip.gpg; a
            // null fileName interpolates as empty and becomes .gpg.
            content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = encrypt ? $"{fileName}.{Gpg}" : fileName
            };
            // Lets cross-origin browser scripts read Content-Disposition and so the file name.
            content.Headers.Add("Access-Control-Expose-Headers", "Content-Disposition");
            return content;
        }
    }
}
