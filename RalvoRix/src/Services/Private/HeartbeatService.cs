/*
 * Records each device heartbeat and tracks whether each device is online. Heartbeat first reads
 * the stored indicator, then derives its pairing status by comparing the reported paired server id
 * with this server's configured id. It then creates or updates the indicator and its heartbeat
 * row, queues periodic read-back commands for paired devices, saves once and publishes events. A
 * device counts as online while its stored server timestamp is within the configured window. Every
 * heartbeat or command heartbeat restarts a per-indicator delay whose expiry sends the offline
 * events. The static token dictionary is shared by all request-scoped instances, so a newer
 * heartbeat cancels the pending offline timer started by an earlier request.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using DorriNo.Common.Token;
using ConfigurationService.Client;
using EventService.Client;
using log4net;
using Newtonsoft.Json;
using RalvoRix.Controllers;
using RalvoRix.Db;
using RalvoRix.Db.Data;
using RalvoRix.Db.Repositories;

namespace RalvoRix.Services.Private
{
    [InstancePerRequest]
    internal class HeartbeatService : IHeartbeatService
    {
        private readonly Func<AccessMode, IHeartbeatRepository> _heartbeatRepositoryProvider;
        private readonly IUnitOfWork<NorviViaDbContext> _unitOfWork;
        private readonly IndicatorService _indicatorService;
        private readonly IIndicatorCommandService _indicatorCommandService;
        private readonly IConfigurationService _configurationService;
        private readonly AppPropertiesBase _appProperties;
        private readonly IEventClient _eventClient;
        private readonly IUserContext _userContext;
        private readonly IFirmwareCheckService _firmwareCheckService;
        private readonly ILog _log;
        /// <summary>
        /// Read once at construction and used two ways: as the IsOnline threshold and as the
        /// offline timer's delay. With 60, a device last seen 45 seconds ago is online, and the
        /// offline event fires 60 seconds after its latest heartbeat.
        /// </summary>
        private readonly int _onlineTimeSeconds;
        /// <summary>
        /// Keyed by indicator id and static, so it outlives each request-scoped instance; each
        /// entry holds the source for that indicator's pending offline timer and is replaced on
        /// every heartbeat.
        /// </summary>
        private static readonly ConcurrentDictionary<string, CancellationTokenSource> OnlineCancellationTokens = new ConcurrentDictionary<string, CancellationTokenSource>();

        public HeartbeatService(Func<AccessMode, IHeartbeatRepository> heartbeatRepositoryProvider, IUnitOfWork<NorviViaDbContext> unitOfWork, IndicatorService indicatorService, IIndicatorCommandService indicatorCommandService, IConfigurationService configurationService, AppPropertiesBase appProperties, IEventClient eventClient, IUserContext userContext, IFirmwareCheckService firmwareCheckService, ILog log)
        {
            _heartbeatRepositoryProvider = heartbeatRepositoryProvider;
            _unitOfWork = unitOfWork;
            _indicatorService = indicatorService;
            _indicatorCommandService = indicatorCommandService;
            _configurationService = configurationService;
            _appProperties = appProperties;
            _eventClient = eventClient;
            _userContext = userContext;
            _firmwareCheckService = firmwareCheckService;
            _log = log;
            _onlineTimeSeconds = appProperties.GetProperty(AppProperties.OnlineTimeSeconds).IntValue();
        }
        
        /// <summary>
        /// Returns true only when the device is paired to this server and did not report a factory
        /// reset, that is, when scheduled commands were created. The previous pairing status and
        /// online state are taken before anything is modified, because SendEvents compares against
        /// them.
        /// </summary>
        public bool Heartbeat(Heartbeat heartbeat, string userName)
        {
            Indicator indicator;
            PairingStatus pairingStatus;
            bool createCommands;
            bool wasOnline;
            GetStatus(heartbeat, out indicator, out pairingStatus, out createCommands, out wasOnline);
            // Kept when no indicator existed yet; unless the enum defines -1, it differs from the
            // new status, so SendEvents sends the online event for a first-seen device.
            PairingStatus previousPairingStatus = (PairingStatus) (-1);
            if (indicator != null)
            {
                previousPairingStatus = indicator.PairingStatus;
            }

            indicator = AddOrUpdateIndicator(indicator, heartbeat, pairingStatus, userName);

            var heartbeatRepository = _heartbeatRepositoryProvider.Invoke(AccessMode.Write);
            // Read before the write so the stored factory-reset time can be carried over and
            // SendEvents can tell a first heartbeat (null) from a later one.
            Heartbeat currentHeartbeat = heartbeatRepository.GetById(indicator.IndicatorId);

            // factory reset performed, update sync state
            if (heartbeat.FactoryResetPerformed != null)
            {
                FactoryResetPerformed(indicator, userName);
            }
            // otherwise keep factory reset timestamp
            else if (currentHeartbeat != null)
            {
                // Copies the stored timestamp onto the incoming heartbeat so the update below does
                // not overwrite it with null.
                heartbeat.FactoryResetPerformed = currentHeartbeat.FactoryResetPerformed;
            }

            AddOrUpdateHeartbeat(heartbeatRepository, heartbeat, currentHeartbeat, userName);
            if (createCommands)
            {
                // Active commands are aborted before the scheduled ones are created, so only the
                // new set is pending.
                _indicatorCommandService.AbortActiveCommands(heartbeat.IndicatorId, userName);
                CreateScheduledCommands(heartbeat.IndicatorId, userName);
            }
            // All repository and service changes above are committed by this one call; events
            // follow it, so nothing is published if saving throws.
            _unitOfWork.SaveChanges();
            SendEvents(userName, currentHeartbeat, indicator, previousPairingStatus, wasOnline);
            return createCommands;
        }

        private static void AddOrUpdateHeartbeat(IHeartbeatRepository heartbeatRepository, Heartbeat heartbeat, Heartbeat currentHeartbeat, string userName)
        {
            if (currentHeartbeat == null)
            {
                heartbeatRepository.Add(heartbeat, userName, false);
            }
            else
            {
                heartbeatRepository.Update(currentHeartbeat, heartbeat, userName);
            }
        }

        /// <summary>
        /// Everything here is read from the indicator and heartbeat before any change is made.
        /// </summary>
        private void GetStatus(Heartbeat heartbeat, out Indicator indicator, out PairingStatus pairingStatus, out bool createCommands, out bool wasOnline)
        {
            indicator = _indicatorService.GetIndicator(heartbeat.IndicatorId, AccessMode.Write);
            string serverId = _appProperties.GetProperty(AppPropertiesBase.ServerId).StringValue();

            // determine pairing status
            if (heartbeat.PairedServerId == serverId)
            {
                pairingStatus = PairingStatus.Paired;
            }
            else if (heartbeat.PairedServerId != "")
            {
                pairingStatus = PairingStatus.PairedToWrong;
            }
            else
            {
                pairingStatus = PairingStatus.NotPaired;
            }

            bool factoryResetPerformed = heartbeat.Status == IndicatorStatus.FactoryReset;
            createCommands = !factoryResetPerformed && pairingStatus == PairingStatus.Paired;

            wasOnline = false;
            if (indicator != null)
            {
                // Computed from the indicator's heartbeat as it stood before this heartbeat is
                // stored; a new indicator counts as offline.
                wasOnline = IsOnline(indicator);
            }
        }

        private Indicator AddOrUpdateIndicator(Indicator indicator, Heartbeat heartbeat, PairingStatus pairingStatus, string userName)
        {
            if (indicator == null)
            {
                _log.Info($"New indicator {heartbeat.IndicatorId}, pairing status: {pairingStatus}");
                // A new record gets only the id, serial number and pairing status from the
                // heartbeat.
                indicator = new Indicator
                {
                    IndicatorId = heartbeat.IndicatorId,
                    SerialNumber = heartbeat.SerialNumber,
                    PairingStatus = pairingStatus
                };
                _indicatorService.CreateIndicator(indicator, userName);
            }
            else
            {
                // UpdateIndicator is called only when the pairing status, serial number or OEM
                // serial number differs; each changed field is logged and copied.
                if (indicator.SerialNumber != heartbeat.SerialNumber || indicator.OemSerialNumber != heartbeat.OemSerialNumber || pairingStatus != indicator.PairingStatus)
                {
                    if (indicator.PairingStatus != pairingStatus)
                    {
                        _log.Info($"New pairing status for {heartbeat.IndicatorId}: {pairingStatus}");
                        indicator.PairingStatus = pairingStatus;
                    }
                    if (indicator.SerialNumber != heartbeat.SerialNumber)
                    {
                        _log.Info($"New serial number for {heartbeat.IndicatorId}: {heartbeat.SerialNumber}");
                        indicator.SerialNumber = heartbeat.SerialNumber;
                    }
                    if (indicator.OemSerialNumber != heartbeat.OemSerialNumber)
                    {
                        _log.Info($"New oem serial number for {heartbeat.IndicatorId}: {heartbeat.OemSerialNumber}");
                        indicator.OemSerialNumber = heartbeat.OemSerialNumber;
                    }
                    _indicatorService.UpdateIndicator(indicator, userName);
                }
            }

            return indicator;
        }

        private void SendEvents(string userName, Heartbeat currentHeartbeat, Indicator indicator, PairingStatus previousPairingStatus, bool wasOnline)
        {
            // The OEM serial number is preferred in event payloads when present.
            string serialNumber = indicator.OemSerialNumber ?? indicator.SerialNumber;

            // if there is no heartbeat, send info event, otherwise device state change event
            if (currentHeartbeat == null)
            {
                _eventClient.TenantEvent(EventType.Info, indicator.IndicatorId, "Device", userName);
            }
            else
            {
                _eventClient.TenantEvent(EventType.StateChange, indicator.IndicatorId, "Device", userName);
            }

            // if pairing status changed or went online, send device online event
            if (previousPairingStatus != indicator.PairingStatus || !wasOnline)
            {
                DeviceOnlineEvent(indicator.IndicatorId, serialNumber, true, indicator.PairingStatus, userName, _userContext.CurrentTenant, _firmwareCheckService.HasUpdates(currentHeartbeat?.SoftwareVersion));
            }
            // Called on every heartbeat, so the offline timer restarts each time.
            WaitForOffline(indicator.IndicatorId, serialNumber);
        }

        /// <summary>
        /// Cancels the indicator's previous timer before registering a new one. The tenant is
        /// captured now so the delayed continuation reports it without depending on the request
        /// context.
        /// </summary>
        private void WaitForOffline(string indicatorId, string serialNumber)
        {
            if (OnlineCancellationTokens.TryGetValue(indicatorId, out CancellationTokenSource cts))
            {
                cts.Cancel();
            }

            cts = new CancellationTokenSource();
            OnlineCancellationTokens[indicatorId] = cts;
            string tenantName = _userContext.CurrentTenant;

            // The continuation gets the same token, so cancelling before it starts keeps it from
            // running. With a 60-second window and heartbeats at t=0 and t=30, the first timer is
            // cancelled at t=30 and the offline events fire at t=90.
            Task.Delay(TimeSpan.FromSeconds(_onlineTimeSeconds), cts.Token).ContinueWith(t =>
            {
                // The offline event carries no user name, and its pairing status is the same -1
                // cast used in Heartbeat.
                DeviceOnlineEvent(indicatorId, serialNumber, false, (PairingStatus)(-1), null, tenantName);
                _eventClient.Event(EventType.StateChange, indicatorId, "Device", null, tenantName);
            }, cts.Token);
        }

        public bool IsOnline(Indicator indicator)
        {
            // Online means at most _onlineTimeSeconds have passed since the stored server
            // timestamp; with 60, 60.0 seconds is still online and 60.1 is not.
            return (DateTime.UtcNow - indicator.Heartbeat.ServerTimestamp).TotalSeconds <= _onlineTimeSeconds;
        }

        private void DeviceOnlineEvent(string indicatorId, string serialNumber, bool isOnline, PairingStatus pairingStatus, string userName, string tenantName, bool hasUpdates = false)
        {
            var info = new
            {
                indicatorId,
                serialNumber,
                isOnline,
                pairingStatus,
                hasUpdates
            };
            // The anonymous object is serialized to JSON and sent as the event's payload.
            _eventClient.Event(EventType.DeviceOnlineStatus, JsonConvert.SerializeObject(info), "Device", userName, tenantName);
        }

        /// <summary>
        /// Refreshes the server timestamp of an existing heartbeat without a full device heartbeat,
        /// optionally marks it Processing, and restarts the offline timer. If no heartbeat is
        /// stored, it logs an error and does nothing else.
        /// </summary>
        public void CommandHeartbeat(string indicatorId, bool isProcessing, string userName)
        {
            var heartbeatRepository = _heartbeatRepositoryProvider.Invoke(AccessMode.Write);
            var heartbeat = heartbeatRepository.GetById(indicatorId);
            if (heartbeat == null)
            {
                _log.Error($"Heartbeat not found for {indicatorId}");
                return;
            }
            heartbeat.ServerTimestamp = DateTime.UtcNow;
            if (isProcessing)
            {
                heartbeat.Status = IndicatorStatus.Processing;
            }
            heartbeatRepository.Update(heartbeat, userName);
            _eventClient.TenantEvent(EventType.StateChange, indicatorId, "Device", userName);
            WaitForOffline(indicatorId, heartbeat.SerialNumber);
        }
        
        /// <summary>
        /// Each command type is created again only when none exists or the latest was created more
        /// than its configured number of seconds ago. With a 3600-second config interval and a
        /// config command created two hours ago, a new one is created.
        /// </summary>
        private void CreateScheduledCommands(string indicatorId, string userName)
        {
            // get config if timeout expired
            int configInterval = _appProperties.GetProperty(AppProperties.GetConfigInterval).IntValue();
            IndicatorCommand configCommand = _indicatorCommandService.GetLatestCreatedCommand(indicatorId, IndicatorCommandType.ConfigFromDevice);
            if (configCommand == null || configCommand.CreatedDate < DateTime.UtcNow.AddSeconds(-configInterval))
            {
                _indicatorCommandService.CreateCommand(IndicatorCommandType.ConfigFromDevice, indicatorId, true, userName);
            }

            // get measurement heads if timeout expired
            int measurementHeadsInterval = _appProperties.GetProperty(AppProperties.GetMeasurementHeadsInterval).IntValue();
            IndicatorCommand measurementHeadsCommand = _indicatorCommandService.GetLatestCreatedCommand(indicatorId, IndicatorCommandType.MeasurementHeadsFromDevice);
            if (measurementHeadsCommand == null || measurementHeadsCommand.CreatedDate < DateTime.UtcNow.AddSeconds(-measurementHeadsInterval))
            {
                _indicatorCommandService.CreateCommand(IndicatorCommandType.MeasurementHeadsFromDevice, indicatorId, true, userName);
                // The active measurement head request is scheduled together with the measurement
                // heads request and shares its interval.
                _indicatorCommandService.CreateCommand(IndicatorCommandType.GetActiveMeasurementHead, indicatorId, true, userName);
            }

            // get library heads if timeout expired
            int libraryHeadsInterval = _appProperties.GetProperty(AppProperties.GetLibraryHeadsInterval).IntValue();
            IndicatorCommand libraryHeadsCommand = _indicatorCommandService.GetLatestCreatedCommand(indicatorId, IndicatorCommandType.LibraryHeadsFromDevice);
            if (libraryHeadsCommand == null || libraryHeadsCommand.CreatedDate < DateTime.UtcNow.AddSeconds(-libraryHeadsInterval))
            {
                _indicatorCommandService.CreateCommand(IndicatorCommandType.LibraryHeadsFromDevice, indicatorId, true, userName);
            }
        }

        private void FactoryResetPerformed(Indicator indicator, string userName)
        {
            _log.Info($"Factory reset performed on {indicator.IndicatorId}");
            // After a reported factory reset, the device's configuration sync status is set back
            // to Pending.
            _configurationService.UpdateSyncStatus(indicator.IndicatorId, SyncStatus.Pending, userName);
        }

        public Heartbeat Get(string indicatorId)
        {
            return _heartbeatRepositoryProvider.Invoke(AccessMode.Read).GetById(indicatorId);
        }

        public Heartbeat GetByIp(string ipAddress)
        {
            // Several heartbeats may share an IP address; the most recently updated one is
            // returned, or null if none matches.
            return _heartbeatRepositoryProvider.Invoke(AccessMode.Read).Query(_ => _.IpAddress == ipAddress).OrderByDescending(_ => _.UpdatedDate).FirstOrDefault();
        }
    }
}
