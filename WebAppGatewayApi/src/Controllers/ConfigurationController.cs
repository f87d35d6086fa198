/*
 * Serves indicator configuration under api/configurations. The details endpoint combines
 * indicator, configuration and command-sync data from three clients into one response. The other
 * endpoints forward firmware lookups, synchronization requests and settings updates. In Get the
 * three client calls are awaited one after another, and GetDeviceSyncStatus reduces the two sync
 * statuses plus the online flag to a single value.
 */
using AutoMapper;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Audit;
using RalvoRix.Client;
using RalvoRix.Dto;
using System.Threading.Tasks;
using System.Web.Http;
using WebAppGatewayApi.Indicators.Dto;

namespace WebAppGatewayApi.Controllers
{
    [RoutePrefix("api/configurations")]
    public class ConfigurationController : DorriNoApiController
    {
        private readonly IIndicatorApi indicatorApi;
        private readonly IConfigurationApi configurationApi;
        private readonly IHeartbeatApi heartbeatApi;
        private readonly ICommandApi commandApi;

        public ConfigurationController(IIndicatorApi indicatorApi, IConfigurationApi configurationApi, IHeartbeatApi heartbeatApi, ICommandApi commandApi)
        {
            this.indicatorApi = indicatorApi;
            this.configurationApi = configurationApi;
            this.heartbeatApi = heartbeatApi;
            this.commandApi = commandApi;
        }

        [Route("indicator/{indicatorId}")]
        public async Task<IndicatorDetailsDto> Get(string indicatorId)
        {
            var indicator = await indicatorApi.Get(indicatorId);

            var configuration = await configurationApi.Get(indicatorId);

            // Command sync status comes from the command client, separately from the settings sync
            // status held inside the configuration.
            var commandSyncStatus = await commandApi.GetCommandSyncStatus(indicatorId);

            return new IndicatorDetailsDto
            {
                Tag = indicator.Tag,
                ContactInfo = indicator.ContactInfo,
                IsOnline = indicator.IsOnline,
                Heartbeat = indicator.Heartbeat,
                Configuration = Mapper.Map<IndicatorConfigurationWebDto>(configuration),
                SyncStatus = GetDeviceSyncStatus(commandSyncStatus, configuration.Settings.SyncStatus, indicator.IsOnline),
            };
        }

        /// <summary>
        /// Checks run in priority order: settings NotSynced wins over everything, then Failed from
        /// either side, then Pending from either side. Synced needs both sides Synced and the
        /// indicator online, and any other mix gives Unknown. Example: settings Synced with command
        /// Pending gives Pending; both Synced but offline gives Unknown; settings NotSynced with
        /// command Failed gives NotSynced.
        /// </summary>
        private SyncStatus GetDeviceSyncStatus(SyncStatus commandSyncStatus, SyncStatus settingsSyncStatus, bool isOnline)
        {
            if (settingsSyncStatus == SyncStatus.NotSynced)
            {
                return SyncStatus.NotSynced;
            }

            if (settingsSyncStatus == SyncStatus.Failed || commandSyncStatus == SyncStatus.Failed)
            {
                return SyncStatus.Failed;
            }

            if (settingsSyncStatus == SyncStatus.Pending || commandSyncStatus == SyncStatus.Pending)
            {
                return SyncStatus.Pending;
            }

            if (settingsSyncStatus == SyncStatus.Synced && commandSyncStatus == SyncStatus.Synced && isOnline)
            {
                return SyncStatus.Synced;
            }

            return SyncStatus.Unknown;
        }

        [HttpGet]
        [Route("indicator/{indicatorId}/firmwareVersion")]
        public async Task<FirmwareVersionDto> GetFirmwareVersion(string indicatorId)
        {
            // The firmware version is read from the heartbeat client, not from the configuration
            // client used by Get.
            var hearbeat = await heartbeatApi.GetHeartBeat(indicatorId);

            return new FirmwareVersionDto { Version = hearbeat.SoftwareVersion };
        }

        [HttpPost]
        [Route("synchronize/{indicatorId}")]
        [Audit]
        public Task Synchronize(string indicatorId)
        {
            return configurationApi.Synchronize(indicatorId);
        }

        [Route("settings/{indicatorId}")]
        [Audit("PostSettings")]
        public Task Post(string indicatorId, [FromBody]SettingsWebDto settingsDto)
        {
            // The web DTO is converted to the client's SettingsDto through the static AutoMapper
            // configuration before it is posted.
            return configurationApi.Post(indicatorId, AutoMapper.Mapper.Map<SettingsDto>(settingsDto));
        }
    }
}
