/*
 * Web API controller for indicator settings and device information. Reads take the current
 * settings from IConfigurationService. A device posts its settings together with its device info,
 * a user posts settings alone, and Synchronize queues a ConfigToDevice command. Each write action
 * ends with the private SaveChanges, which saves any audit entry to the audit log database before
 * it saves the indicator database.
 */
using AuditLogService.Db.Data;
using AuditLogService.Services;
using AutoMapper;
using DorriNo.Common.Audit;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;
using DorriNo.Common.Web.Validation;
using RalvoRix.Db;
using RalvoRix.Db.Data;
using RalvoRix.Dto;
using RalvoRix.Services;
using System.Web.Http;
using IndicatorCommandType = RalvoRix.Db.Data.IndicatorCommandType;

namespace RalvoRix.Controllers
{
    /// <summary>
    /// Device settings and device information: the routes of RalvoRix.Client.IConfigurationApi.
    /// </summary>
    [AuthorizationTenantRequired]
    [RoutePrefix("api/configurations")]
    public class ConfigurationController : DorriNoApiController
    {
        private readonly IConfigurationService configurationService;
        private readonly IIndicatorCommandService commandService;
        private readonly IUnitOfWork<NorviViaDbContext> unitOfWork;
        private readonly IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork;
        private readonly IAuditLogService auditLogService;
        private readonly IAuditContext auditContext;

        public ConfigurationController(IConfigurationService configurationService, IIndicatorCommandService commandService, IUnitOfWork<NorviViaDbContext> unitOfWork,
            IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork, IAuditLogService auditLogService, IAuditContext auditContext)
        {
            this.configurationService = configurationService;
            this.commandService = commandService;
            this.unitOfWork = unitOfWork;
            this.auditLogUnitOfWork = auditLogUnitOfWork;
            this.auditLogService = auditLogService;
            this.auditContext = auditContext;
        }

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
        [Route("indicator/{indicatorId}")]
        public IndicatorConfigurationDto Get(string indicatorId)
        {
            // Missing settings do not give a 404 here, unlike GetSettings. Timestamp falls back to
            // default(DateTime), and Settings is mapped from null.
            Settings settings = configurationService.GetCurrentSettings(indicatorId);
            return new IndicatorConfigurationDto
            {
                IndicatorId = indicatorId,
                Timestamp = settings?.CreatedDate ?? default,
                Settings = Mapper.Map<SettingsDto>(settings),
                DeviceInfo = Mapper.Map<DeviceInfoDto>(configurationService.GetDeviceInfo(indicatorId))
            };
        }

        /// <summary>
        /// This shares its route with the user's settings Post and differs from it only by the HTTP
        /// verb.
        /// </summary>
        [HttpGet]
        [Route("settings/{indicatorId}")]
        public SettingsDto GetSettings(string indicatorId)
        {
            Settings settings = configurationService.GetCurrentSettings(indicatorId);
            // With no current settings, GetSettings answers 404, while Get still returns an
            // object.
            if (settings == null)
            {
                throw NotFoundException($"No settings for {indicatorId} found");
            }
            return Mapper.Map<SettingsDto>(settings);
        }

        /// <summary>
        /// Sends the server's settings to the device.
        /// </summary>
        [HttpPost]
        [Route("synchronize/{indicatorId}")]
        public void Synchronize(string indicatorId)
        {
            // The command is created as a non-system command under the caller's name and saved
            // right away.
            commandService.CreateCommand(IndicatorCommandType.ConfigToDevice, indicatorId, false, GetUserName());
            SaveChanges();
        }

        /// <summary>
        /// The device reports its settings and device information.
        /// </summary>
        [HttpPost]
        [Route("")]
        [CheckModelForNull]
        public void Post(IndicatorConfigurationDto indicatorConfigurationDto)
        {
            // Any model-state error gives a 400 before anything is mapped or stored.
            if (!ModelState.IsValid)
            {
                throw BadRequestException("Bad request.");
            }
            // IndicatorId is set from the outer DTO, so it overrides whatever the mapped settings
            // carry. SettingsSource.Indicator records the device as the origin, as opposed to User
            // in the other Post.
            Settings settings = Mapper.Map<Settings>(indicatorConfigurationDto.Settings);
            settings.IndicatorId = indicatorConfigurationDto.IndicatorId;
            configurationService.UpdateSettings(settings, SettingsSource.Indicator, GetUserName());

            // The device info gets the same IndicatorId as the settings, and both updates are
            // written by the one SaveChanges below.
            DeviceInfo deviceInfo = Mapper.Map<DeviceInfo>(indicatorConfigurationDto.DeviceInfo);
            deviceInfo.IndicatorId = indicatorConfigurationDto.IndicatorId;
            configurationService.UpdateDeviceInfo(deviceInfo, GetUserName());
            SaveChanges();
        }

        /// <summary>
        /// A user changes the settings of the device on the server.
        /// </summary>
        [HttpPost]
        [Route("settings/{indicatorId}")]
        public void Post(string indicatorId, SettingsDto settingsDto)
        {
            // IndicatorId comes from the route, not from the body, and the change is recorded with
            // SettingsSource.User.
            Settings settings = Mapper.Map<Settings>(settingsDto);
            settings.IndicatorId = indicatorId;
            configurationService.UpdateSettings(settings, SettingsSource.User, GetUserName());
            SaveChanges();
        }
    }
}
