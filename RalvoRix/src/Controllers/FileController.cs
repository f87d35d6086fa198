/*
 * Serves the indicators' files over Web API. A GET by id returns the file's bytes from the file
 * service as an octet-stream body and turns ObjectNotFoundException into the base controller's
 * not-found error. A GET without an id returns the service's file rows mapped to FileDto with the
 * static AutoMapper Mapper. A POST maps the DTO back to a File row, hands it to the service, and
 * then commits through SaveChanges, which writes the request's audit entry, if there is one,
 * before saving the master database.
 */
using AuditLogService.Db.Data;
using AuditLogService.Services;
using AutoMapper;
using DorriNo.Common.Audit;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using RalvoRix.Db;
using RalvoRix.Dto;
using RalvoRix.Services;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using File = RalvoRix.Db.Data.File;

namespace RalvoRix.Controllers
{
    /// <summary>
    /// Files for the indicators (master database rows, content in blobs): the routes of RalvoRix.Client.IFileApi.
    /// </summary>
    [RoutePrefix("api/files")]
    public class FileController : DorriNoApiController
    {
        private readonly IFileService fileService;
        private readonly IUnitOfWork<NorviViaMasterDbContext> unitOfWork;
        private readonly IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork;
        private readonly IAuditLogService auditLogService;
        private readonly IAuditContext auditContext;

        public FileController(IFileService fileService, IUnitOfWork<NorviViaMasterDbContext> unitOfWork,
            IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork, IAuditLogService auditLogService, IAuditContext auditContext)
        {
            this.fileService = fileService;
            this.unitOfWork = unitOfWork;
            this.auditLogUnitOfWork = auditLogUnitOfWork;
            this.auditLogService = auditLogService;
            this.auditContext = auditContext;
        }

        /// <summary>
        /// The audit log is updated and saved only when the request's audit context holds an entry.
        /// The master save comes last, so an exception from the audit save stops the master changes
        /// from being saved.
        /// </summary>
        private void SaveChanges()
        {
            if (auditContext.Entry != null)
            {
                auditLogService.UpdateEntry(auditContext.Entry);
                auditLogUnitOfWork.SaveChanges();
            }
            unitOfWork.SaveChanges();
        }

        /// <summary>
        /// The content of the file.
        /// </summary>
        [HttpGet]
        [Route("{fileId:int}")]
        public async Task<HttpResponseMessage> Get(int fileId)
        {
            try
            {
                var response = Request.CreateResponse(HttpStatusCode.OK);
                // GetFile is awaited inside the try, so an ObjectNotFoundException from it reaches
                // the catch below whether it is thrown at once or through the task.
                response.Content = new ByteArrayContent(await fileService.GetFile(fileId));
                response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                return response;
            }
            catch (ObjectNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }
        }

        [HttpGet]
        [Route("")]
        public IList<FileDto> GetFiles()
        {
            // This calls the static Mapper, so the maps between File and FileDto must be
            // configured before any request reaches this action.
            return Mapper.Map<IList<FileDto>>(fileService.GetFiles());
        }

        [HttpPost]
        [Route("")]
        public void AddFile(FileDto file)
        {
            // SaveChanges runs right after the service call so that the added row and this
            // request's audit entry are committed together.
            fileService.AddFile(Mapper.Map<File>(file));
            SaveChanges();
        }
    }
}
