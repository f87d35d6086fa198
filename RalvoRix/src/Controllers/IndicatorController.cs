/*
 * Serves indicator endpoints: listing and reading indicators with heartbeat and online state,
 * updating contact info and tag, and queueing firmware upgrades or stored files as device
 * commands. Write actions add audit entities to the request's audit entry when one exists, then
 * call SaveChanges, which saves the audit log and the indicator database.
 */
using AuditLogService.Dto;
using AuditLogService.Extensions;
using AuditLogService.Services;
using AutoMapper;
using DorriNo.Common.Audit;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;
using ConfigurationService.Client;
using log4net;
using RalvoRix.Db;
using RalvoRix.Db.Data;
using RalvoRix.Dto;
using RalvoRix.Services;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Web.Http;
using Entity = AuditLogService.Db.Data.Entity;
using IndicatorCommandType = RalvoRix.Db.Data.IndicatorCommandType;
using AuditLogDbContext = AuditLogService.Db.Data.AuditLogDbContext;

namespace RalvoRix.Controllers
{
    [AuthorizationTenantRequired]
    [RoutePrefix("api/indicators")]
    public class IndicatorController : DorriNoApiController
    {
        private readonly IIndicatorService indicatorService;
        private readonly IAuditContext _auditContext;
        private readonly IAuditLogService _auditLogService;
        private readonly IHeartbeatService heartbeatService;
        private readonly IFirmwareService firmwareService;
        private readonly IFileService fileService;
        private readonly IIndicatorCommandService commandService;
        private readonly AppPropertiesBase appProperties;
        private readonly ILog log;
        /// <summary>
        /// Indicator database; the audit log has its own unit of work in the next field, and
        /// SaveChanges saves both.
        /// </summary>
        private readonly IUnitOfWork<NorviViaDbContext> unitOfWork;
        private readonly IUnitOfWork<AuditLogDbContext> _auditLogUnitOfWork;

        public IndicatorController(IIndicatorService indicatorService, IHeartbeatService heartbeatService, IFirmwareService firmwareService,
            IFileService fileService, IIndicatorCommandService commandService, IAuditLogService auditLogService, IAuditContext auditContext, AppPropertiesBase appProperties, ILog log,
            IUnitOfWork<NorviViaDbContext> unitOfWork, IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork)
        {
            this.indicatorService = indicatorService;
            _auditContext = auditContext;
            _auditLogService = auditLogService;
            this.unitOfWork = unitOfWork;
            _auditLogUnitOfWork = auditLogUnitOfWork;
            this.firmwareService = firmwareService;
            this.commandService = commandService;
            this.appProperties = appProperties;
            this.log = log;
            this.fileService = fileService;
            this.heartbeatService = heartbeatService;
        }


        /// <summary>
        /// The audit entry is updated and saved only when the request has one, and the indicator
        /// database is always saved after it, as a separate save.
        /// </summary>
        private void SaveChanges()
        {
            if (_auditContext.Entry != null)
            {
                _auditLogService.UpdateEntry(_auditContext.Entry);
                _auditLogUnitOfWork.SaveChanges();
            }
            unitOfWork.SaveChanges();
        }

        [Route("info/")]
        public IEnumerable<IndicatorInfoDto> GetInfo()
        {
            // Reuses the filtered action with a null list, so idArray stays null when it reaches
            // the service.
            return GetInfo(null);
        }

        [Route("info/{idlist}")]
        public IEnumerable<IndicatorInfoDto> GetInfo(string idList)
        {
            string[] idArray = null;
            if (idList != null)
            {
                // Split keeps empty parts: "a,,b" gives three ids, the middle one an empty string.
                idArray = idList.Split(',');
            }
            int onlineTime = appProperties.GetProperty(AppProperties.OnlineTimeSeconds).IntValue();
            // The IndicatorInfo map ignores OemSerialNumber, so it stays unset in every returned
            // DTO.
            return Mapper.Map<IEnumerable<IndicatorInfoDto>>(indicatorService.GetIndicators(idArray, onlineTime, AccessMode.ReadOnly));
        }

        [Route("{indicatorId}")]
        public IndicatorDto Get(string indicatorId)
        {
            Indicator indicator = indicatorService.GetIndicator(indicatorId, AccessMode.ReadOnly);
            if (indicator == null)
            {
                throw NotFoundException("Item not found.");
            }
            Heartbeat heartbeat = heartbeatService.Get(indicatorId);

            // The map leaves IsOnline at its default, so it is set from the heartbeat service
            // after the serial numbers.
            IndicatorDto dto = Mapper.Map<Indicator, IndicatorDto>(indicator);
            dto.Heartbeat = Mapper.Map<Heartbeat, HeartbeatDto>(heartbeat);
            // Both serial numbers take the OEM serial when the heartbeat has one, else the
            // heartbeat's own: OEM "X1" with serial "S9" gives "X1" in both places, OEM null gives
            // "S9".
            dto.Heartbeat.SerialNumber = dto.SerialNumber = dto.Heartbeat.OemSerialNumber ?? dto.Heartbeat.SerialNumber;
            dto.IsOnline = heartbeatService.IsOnline(indicator);
            return dto;
        }

        [Route("{indicatorId}")]
        public void Post(string indicatorId, [FromBody] UpdateIndicatorDto updatedIndicator)
        {
            log.Info($"Update indicator {indicatorId}");
            Indicator indicator = indicatorService.GetIndicator(indicatorId, AccessMode.ReadWrite);
            if (indicator == null)
            {
                throw NotFoundException("Item not found.");
            }

            // Only ContactInfo and Tag are compared and copied; when both already match,
            // UpdateIndicator is not called.
            bool hasChanges = indicator.ContactInfo != updatedIndicator.ContactInfo || indicator.Tag != updatedIndicator.Tag;

            if (hasChanges)
            {
                indicator.ContactInfo = updatedIndicator.ContactInfo;
                indicator.Tag = updatedIndicator.Tag;
                indicatorService.UpdateIndicator(indicator, GetUserName());
            }

            // Runs even without changes, so the audit entry of the request is still saved.
            SaveChanges();
        }

        /// <summary>
        /// Adds the firmware's id, version and file name to the audit entry; with no entry nothing
        /// is recorded.
        /// </summary>
        private void AuditFirmware(Firmware firmware)
        {
            EntryDto entry = _auditContext.Entry;
            if (entry != null)
            {
                entry.AddEntity(Entity.Types.FirmwareId, firmware.Id.ToString(), null, null, firmware);
                entry.AddEntity(Entity.Types.FirmwareVersion, firmware.Version, null, null, firmware);
                entry.AddEntity(Entity.Types.FilePath, firmware.FileName, null, null, null);
            }
        }

        private void AuditFile(Db.Data.File file)
        {
            EntryDto entry = _auditContext.Entry;
            if (entry != null)
            {
                entry.AddEntity(Entity.Types.FileId, file.Id.ToString(), null, null, null);
                entry.AddEntity(Entity.Types.FilePath, file.Path, null, null, null);
            }
        }

        private void UpdateFileToDevice(string indicatorId, string fileType, string fileId)
        {
            // Command argument and audit value are the same "type:id" text, e.g. type "fw" and id
            // "2.1" give "fw:2.1".
            string indicatorFile = $"{fileType}:{fileId}";
            var entry = _auditContext.Entry;
            // The null-conditional call skips the audit entity when the request has no entry, but
            // the command is still created.
            entry?.AddEntity(Entity.Types.InstrumentFileId, indicatorFile, null, null, null);
            commandService.CreateCommand(IndicatorCommandType.UpdateFileToDevice, indicatorId, false, GetUserName(), new List<string> { indicatorFile });
        }

        [Route("{indicatorId}/upgrade")]
        [HttpGet]
        public void Upgrade(string indicatorId, string version)
        {
            log.Info($"Upgrade indicator {indicatorId} to version {version}");
            Heartbeat heartbeat = heartbeatService.Get(indicatorId);
            // Each firmware the service returns for the device's reported SoftwareVersion and the
            // requested version is audited and queued as its own command, in the order returned.
            foreach (Firmware firmware in firmwareService.GetRequiredUpdates(heartbeat.SoftwareVersion, version))
            {
                AuditFirmware(firmware);
                // Firmware is named by its Version, not its Id, in the command argument.
                UpdateFileToDevice(indicatorId, "fw", firmware.Version);
            }

            // Though a GET, the action ends by saving both units of work.
            SaveChanges();
        }

        [AuthorizationRoleRequired("SystemAdmin", "Support")]
        [HttpPost]
        [Route("{indicatorId}/sendFile/{filePath}")]
        public void SendFile(string indicatorId, string filePath)
        {
            log.Info($"Send file {filePath} to indicator {indicatorId}");
            EntryDto entry = _auditContext.Entry;
            if (entry != null)
            {
                // The requested path is recorded before the lookup, so the entry holds it even
                // when the file is not found.
                entry.AddEntity(Entity.Types.FilePath, filePath, null, null, null);
            }
            Db.Data.File file = fileService.GetFileByPath(filePath);
            if (file == null)
            {
                throw NotFoundException("Item not found.");
            }
            AuditFile(file);
            // The command argument is "file:" followed by the file's Id as text.
            UpdateFileToDevice(indicatorId, "file", file.Id.ToString());

            SaveChanges();
        }
    }
}
