/*
 * Serves HTTP endpoints that fetch, stream, delete, upload and copy blobs in a named repository.
 * Each action gets the repository for the current request from the resolver. GetBlob, GetBlobs,
 * DeleteBlob and PutBlob answer 404 when the resolver returns null. Every action logs any failure
 * it catches and rethrows it. Delete, upload and copy first record the affected paths in the
 * current audit entry and save it, and only then change the store; bulk reads and copies work in
 * batches of 512 paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using AuditLogService.Db.Data;
using AuditLogService.Extensions;
using AuditLogService.Services;
using BlobRepositoryService.Data;
using DorriNo.Common.Audit;
using DorriNo.Common.Db;
using log4net;
using MoreLinq;

namespace BlobRepositoryService.Controllers {
  [RoutePrefix("api/blobs")]
  public class BlobController : ApiController {
    /// <summary>
    /// Header at the start of each GetBlobs stream: these four characters written as UTF-8, then
    /// the version as a 4-byte little-endian int.
    /// </summary>
    private const string ProtocolName = "CDBR";
    private const int ProtocolVersion = 1;
    private readonly IRepositoryResolver _repositoryResolver;
    private readonly ILog _log;
    private IAuditContext _auditContext;
    private readonly IAuditLogService _auditLogService;
    private readonly TenantUnitOfWork<AuditLogDbContext> _auditLogUnitOfWork;

    public BlobController(IRepositoryResolver repositoryResolver, ILog log, IAuditLogService auditLogService, IAuditContext auditContext, TenantUnitOfWork<AuditLogDbContext> auditLogUnitOfWork) {
      _repositoryResolver = repositoryResolver;
      _log = log;
      _auditContext = auditContext;
      _auditLogService = auditLogService;
      _auditLogUnitOfWork = auditLogUnitOfWork;
    }

    [HttpGet]
    [Route("data/{repository}/{*path}")]
    public HttpResponseMessage GetBlob(string repository, string path) {
      _log.Info($"Returning blob [{path}] from repository [{repository}]");

      HttpResponseMessage r = null;

      try {
        // A null result means the resolver knows no such repository for this request, which maps
        // to 404.
        var rep = _repositoryResolver.Resolve(repository, Request);
        if(rep == null) {
          r = Request.CreateResponse(HttpStatusCode.NotFound);
        } else {
          var blob = rep.GetBlob(path);
          if(blob != null) {
            r = Request.CreateResponse(HttpStatusCode.OK);
            r.Content = new ByteArrayContent(blob.Blob);
          } else {
            r = Request.CreateResponse(HttpStatusCode.NotFound);
          }
        }
      } catch(Exception e) {
        _log.Error($"Could not get blob {path}.", e);
        throw;
      }

      return r;
    }

    [HttpPost]
    [Route("data/{repository}")]
    public HttpResponseMessage GetBlobs(string repository, [FromBody] IEnumerable<string> paths) {
      _log.Info($"Returning blobs from repository [{repository}]");

      HttpResponseMessage r = null;

      try {
        var rep = _repositoryResolver.Resolve(repository, Request);
        if(rep == null) {
          r = Request.CreateResponse(HttpStatusCode.NotFound);
        } else {
          r = Request.CreateResponse();
          // The lambda runs while the body is being sent, after this method has returned, so the
          // catch below covers only resolving the repository and building the response.
          r.Content = new PushStreamContent(async (stream, httpContent, transportContext) => {
            // leaveOpen is true so that disposing the writer flushes it without closing the
            // stream, which still has to receive the closing byte.
            using(var binaryWriter = new BinaryWriter(stream, Encoding.UTF8, true)) {
              binaryWriter.Write(ProtocolName.ToCharArray());
              binaryWriter.Write(ProtocolVersion);
              // Paths are fetched 512 at a time; for example, 1,200 paths give calls with 512, 512
              // and 176 paths.
              foreach(var batch in paths.Batch(512)) {
                var blobs = rep.GetBlobs(batch);
                foreach(var blob in blobs) {
                  // Record layout: a true byte, the path as a length-prefixed UTF-8 string, a
                  // 4-byte length, then the bytes; flushing after each record sends it out as soon
                  // as it is written.
                  binaryWriter.Write(true);
                  binaryWriter.Write(blob.Path);
                  binaryWriter.Write(blob.Blob.Length);
                  binaryWriter.Write(blob.Blob, 0, blob.Blob.Length);
                  stream.Flush();
                }

              }
            }
            // A single zero byte (false) ends the record list, so a reader keeps reading records
            // while the flag byte is true.
            await stream.WriteAsync(BitConverter.GetBytes(false), 0, 1);
            stream.Close();
            return;
          });
        }
      }
      catch(Exception e) {
        _log.Error("Could not get blobs.", e);
        throw;
      }

      return r;
    }

    [HttpDelete]
    [Route("data/{repository}/{*path}")]
    public HttpResponseMessage DeleteBlob(string repository, string path) {
      _log.Info($"Deleting blob [{path}] from repository [{repository}]");
      HttpResponseMessage r = null;
      try {
        IBlobRepository rep = _repositoryResolver.Resolve(repository, Request);
        if(rep == null) {
          r = Request.CreateResponse(HttpStatusCode.NotFound);
        } else {

          // Update blob in audit log
          AuditBlob(path);

          // The delete runs after the audit save, so the deletion is audited even if the delete
          // then throws.
          rep.DeleteBlob(path);
          r = Request.CreateResponse(HttpStatusCode.OK);
        }
      }
      catch(Exception e) {
        _log.Error($"Could not delete blob {path}.", e);
        throw;
      }

      return r;
    }

    /// <summary>
    /// Adds each path to the current request's audit entry as a Blob entity, then updates the entry
    /// and saves the unit of work; when there is no entry, nothing is recorded or saved.
    /// </summary>
    private void AuditBlobs(IEnumerable<string> paths) {
      var entry = _auditContext.Entry;

      if(entry == null) return;

      foreach(var path in paths)
        entry.AddEntity(AuditLogService.Db.Data.Entity.Types.Blob, path);
      _auditLogService.UpdateEntry(entry);
      _auditLogUnitOfWork.SaveChanges();
    }

    private void AuditBlob(string path) {
      AuditBlobs(new[] { path });
    }

    [HttpPost]
    [Route("data/{repository}/{*path}")]
    public async Task<HttpResponseMessage> PutBlob(string repository, string path, bool overwrite = false, bool precompressed = false) {
      BlobIn blob;

      try {
        // The whole body is buffered in memory before the repository is resolved, so an unknown
        // repository still reads the full upload.
        using(Stream stream = await Request.Content.ReadAsStreamAsync()) {
          blob = new BlobIn() {
            Blob = ReadFully(stream), Compressed = precompressed, Overwrite = overwrite, Path = path
          };
        }
      }
      catch(Exception e) {
        _log.Error($"Could not parse blob {path}.", e);
        throw;
      }

      _log.Info($"Uploading blob [{path}] to repository [{repository}], size is [{blob.Blob.Length}] bytes");

      HttpResponseMessage r = null;

      try {
        IBlobRepository rep = _repositoryResolver.Resolve(repository, Request);
        if(rep == null) {
          r = Request.CreateResponse(HttpStatusCode.NotFound);
        } else {

          // Update blob in audit log
          AuditBlob(blob.Path);

          // The store runs only after the audit entry is saved, so a failed upload is still
          // audited.
          // The answer is the repository's: false when the path is taken and overwrite is not set.
          r = Request.CreateResponse(HttpStatusCode.OK, rep.PutBlob(blob));
        }
      } catch(Exception e) {
        _log.Error($"Could not upload blob {path}.", e);
        throw;
      }

      return r;
    }

    [HttpPost]
    [Route("data/{repository}")]
    public HttpResponseMessage CopyFrom(string repository, string source, [FromBody] IDictionary<string, string> pathMap, bool overwrite = true, bool precompressed = false) {
      _log.Info($"Copying blobs from {source} to {repository}");

      try {
        IBlobRepository sourceRep = _repositoryResolver.Resolve(source, Request);
        IBlobRepository destRep = _repositoryResolver.Resolve(repository, Request);
        foreach(var batch in pathMap.Keys.Batch(512)) {
          // Each blob is renamed through pathMap: with {"a/x":"b/y","a/z":null}, a/x is stored as
          // b/y and a/z keeps its own path. The query is lazy, so the audit and PutBlobs each
          // enumerate it.
          var blobs = sourceRep.GetBlobs(batch).Select(b => new BlobIn {
            Blob = b.Blob,
            Path = pathMap.ContainsKey(b.Path) && pathMap[b.Path] != null ? pathMap[b.Path] : b.Path,
            Compressed = precompressed,
            Overwrite = overwrite
          });

          // Update blob in audit log
          AuditBlobs(blobs.Select(b => b.Path));

          // Each batch's audit, holding the destination paths, is saved before that batch is
          // written.
          destRep.PutBlobs(blobs);
        }
      }
      catch(Exception e) {
        _log.Error("Could not copy blobs.", e);
        throw;
      }

      return Request.CreateResponse(HttpStatusCode.OK);
    }

    /// <summary>
    /// Copies the stream in 16 KiB chunks until Read returns 0; an empty body gives an empty array.
    /// </summary>
    private static byte[] ReadFully(Stream input) {
      byte[] buffer = new byte[16 * 1024];
      using(MemoryStream ms = new MemoryStream()) {
        int read;
        while((read = input.Read(buffer, 0, buffer.Length)) > 0) {
          ms.Write(buffer, 0, read);
        }
        return ms.ToArray();
      }
    }
  }
}
