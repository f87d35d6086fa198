/*
 * Serves files whose metadata rows live in a database repository and whose contents live in a blob
 * store under a fixed prefix. Reads and adds record the file id and path on the request's audit
 * entry when one exists. Fetching contents looks up the metadata row first and uses its path to
 * locate the blob, so a file needs both a row and a blob to be readable.
 */
namespace RalvoRix.Services.Private
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core;
    using System.Linq;
    using System.Threading.Tasks;
    using AuditLogService.Db.Data;
    using AuditLogService.Dto;
    using AuditLogService.Extensions;
    using DorriNo.Common;
    using DorriNo.Common.Audit;
    using DorriNo.Common.Autofac;
    using DorriNo.Common.Db;
    using BlobRepositoryService.Client;
    using RalvoRix.Db;
    using RalvoRix.Db.Repositories;
    using File = RalvoRix.Db.Data.File;

    /// <summary>
    /// Service for managing files
    /// </summary>
    [InstancePerRequest]
    internal class FileService : IFileService
    {
        /// <summary>
        /// Prefix joined to each file's stored path to form its blob key; for example a path
        /// "a/b.bin" becomes "file/a/b.bin".
        /// </summary>
        private const string Path = "file/";
        private readonly Func<AccessMode, IFileRepository> _fileRepositoryProvider;
        private readonly IBlobRepositoryClient _blobRepositoryClient;
        private readonly IAuditContext _auditContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileService"/> class
        /// </summary>
        /// <param name="fileRepositoryProvider">Repository of files stored in the database</param>
        /// <param name="blobRepositoryClient">Repository of files stored as blobs</param>
        /// <param name="auditContext">Audit Context</param>
        public FileService(Func<AccessMode, IFileRepository> fileRepositoryProvider,
            IBlobRepositoryClient blobRepositoryClient, IAuditContext auditContext)
        {
            _fileRepositoryProvider = fileRepositoryProvider;
            _blobRepositoryClient = blobRepositoryClient;
            _auditContext = auditContext;
        }

        /// <summary>
        /// Record this file to the audit log (if the logger is listening)
        /// </summary>
        /// <param name="file"></param>
        private void AuditFile(File file)
        {
            if (_auditContext.Entry != null)
            {
                EntryDto entryDto = _auditContext.Entry;
                entryDto.AddEntity(Entity.Types.FileId, file.Id.ToString());
                entryDto.AddEntity(Entity.Types.FilePath, file.Path);
            }
        }

        /// <inheritdoc />
        public async Task<byte[]> GetFile(int id)
        {
            var logEntry = _auditContext.Entry;
            // The requested id is recorded before the lookup, so it is on the audit entry even
            // when the lookup throws.
            logEntry?.AddEntity(Entity.Types.FileId, $"{id}");
            var file = _fileRepositoryProvider(AccessMode.Read).GetById(id);
            if (file == null)
                throw new ObjectNotFoundException($"File {id} not found.");
            AuditFile(file);
            var result = await _blobRepositoryClient.GetBlob(Repository.Default, Path + file.Path);
            if (result == null)
                throw new ObjectNotFoundException($"Blob item {file.Path} not found.");
            return result;
        }

        /// <inheritdoc />
        public IList<File> GetFiles()
        {
            return _fileRepositoryProvider(AccessMode.Read).GetAll().ToList();
        }

        /// <inheritdoc />
        public File GetFileByPath(string filePath)
        {
            var logEntry = _auditContext.Entry;
            logEntry?.AddEntity(Entity.Types.FilePath, filePath);
            var file = _fileRepositoryProvider(AccessMode.Read).GetByPath(filePath);
            // Returns null when no row has that path; only a found file gets its id audited.
            if (file != null) AuditFile(file);
            return file;
        }

        /// <inheritdoc />
        public void AddFile(File file)
        {
            // The file is audited before it is handed to the read-write repository.
            AuditFile(file);
            _fileRepositoryProvider(AccessMode.ReadWrite).Add(file);
        }
    }
}
