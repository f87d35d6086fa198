/*
 * Serves firmware over HTTP: listing, lookup by version or numeric id, upload, deletion and raw
 * file download. Read actions take entities from the firmware service and map them to DTOs with
 * AutoMapper's static Mapper. Write actions pass the mapped entity to the service and then call
 * the private SaveChanges. SaveChanges commits the request's audit entry, if one exists, before
 * the master database unit of work.
 */
using AuditLogService.Db.Data;
using AuditLogService.Dto;
using AuditLogService.Services;
using AutoMapper;
using DorriNo.Common.Audit;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using RalvoRix.Db;
using RalvoRix.Db.Data;
using RalvoRix.Dto;
using RalvoRix.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace RalvoRix.Controllers
{
    [RoutePrefix("api/firmware")]
    public class FirmwareController : DorriNoApiController
    {
        private readonly IFirmwareService firmwareService;
        private readonly IIndicatorCommandService commandService;
        private readonly IUnitOfWork<NorviViaMasterDbContext> unitOfWork;
        private readonly IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork;
        private readonly IAuditContext auditContext;
        private readonly IAuditLogService auditLogService;

        public FirmwareController(
            IFirmwareService firmwareService,
            IIndicatorCommandService commandService,
            IUnitOfWork<NorviViaMasterDbContext> unitOfWork,
            IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork,
            IAuditContext auditContext,
            IAuditLogService auditLogService)
        {
            this.firmwareService = firmwareService;
            this.commandService = commandService;
            this.unitOfWork = unitOfWork;
            this.auditLogUnitOfWork = auditLogUnitOfWork;
            this.auditContext = auditContext;
            this.auditLogService = auditLogService;
        }

        /// <summary>
        /// Updates and commits the request's audit entry through the separate audit-log unit of
        /// work, then commits the master database unit of work. A request that created no audit
        /// entry commits only the master data.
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

        [HttpGet]
        [Route("")]
        public IList<FirmwareDto> GetFirmwares(string minVersion = null)
        {
            return Mapper.Map<IList<FirmwareDto>>(firmwareService.GetAvailableFirmware(minVersion));
        }

        [HttpGet]
        [Route("{targetVersion}/required")]
        public IList<FirmwareDto> GetRequired(string targetVersion, string currentVersion)
        {
            // The route supplies the target version and the query string the current version, but
            // the service takes them in the order current, target.
            return Mapper.Map<IList<FirmwareDto>>(firmwareService.GetRequiredUpdates(currentVersion, targetVersion));
        }

        [HttpGet]
        [Route("{version}")]
        public FirmwareDto GetFirmware(string version)
        {
            Firmware result = firmwareService.GetFirmwareByVersion(version);
            if (result != null)
            {
                return Mapper.Map<FirmwareDto>(result);
            }
            // A null lookup becomes a not-found response built by the base-class helper rather
            // than a null body.
            throw NotFoundException($"No firmware with version {version} found");
        }

        [HttpGet]
        [Route("{id:int}")]
        public FirmwareDto GetFirmware(int id)
        {
            Firmware result = firmwareService.GetFirmwareById(id);
            if (result != null)
            {
                return Mapper.Map<FirmwareDto>(result);
            }
            throw NotFoundException($"No firmware with id {id} found");
        }

        [HttpPost]
        [Route("")]
        public async Task AddFirmware(FirmwareWithFileDto firmware)
        {
            Firmware firmwareDb = Mapper.Map<Firmware>(firmware);
            // A missing Base64 payload stores an empty file rather than null. A malformed string
            // makes Convert.FromBase64String throw a FormatException before anything is added.
            byte[] file = firmware.FileBytesAsBase64 != null ? Convert.FromBase64String(firmware.FileBytesAsBase64) : new byte[0];
            await firmwareService.AddFirmware(firmwareDb, file, GetUserName());
            // Runs only after the awaited add completes, so the commit follows the service's work.
            SaveChanges();
        }

        [HttpDelete]
        [Route("{version}")]
        public void DeleteFirmware(string version)
        {
            firmwareService.DeleteFirmware(version);
            SaveChanges();
        }

        [HttpGet]
        [Route("{version}/file")]
        public HttpResponseMessage GetFirmwareFile(string version)
        {
            HttpResponseMessage response = null;
            byte[] file = null;

            // The path value carries a download type and a version separated by a colon, e.g.
            // "fw:2.1" splits into ["fw", "2.1"] and fetches the file for version 2.1.
            string[] versionParts = version.Split(':');

            switch (versionParts[0]) // download file by type of download
            {
                case "fw":
                    file = firmwareService.GetFirmwareFile(versionParts[1]);
                    break;
                case "var":
                    break;
            }

            // Any type other than fw, or a version with no stored file, leaves file null and
            // yields 404. Otherwise the bytes are returned as the body, with no content type set.
            if (file != null)
            {
                response = Request.CreateResponse(HttpStatusCode.OK);
                response.Content = new ByteArrayContent(file);
            }
            else
            {
                response = Request.CreateResponse(HttpStatusCode.NotFound);
            }

            return response;
        }
    }
}
