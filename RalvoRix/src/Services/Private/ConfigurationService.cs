/*
 * Reads and updates per-indicator device settings and device information through repositories
 * obtained for either read or read-write access, and records each change on the request's audit
 * entry when one exists. An incoming settings update is first compared field by field with the
 * latest stored settings. The result is then handled in one of two ways depending on whether the
 * device or a user sent it. Each accepted change is stored as a new settings row with the next
 * version number, not as an edit of the old row. The sync status tracks whether the device has
 * caught up with the server's copy.
 */
namespace RalvoRix.Services.Private
{
    using System;
    using System.Collections.Generic;
    using AuditLogService.Db.Data;
    using AuditLogService.Dto;
    using AuditLogService.Extensions;
    using DorriNo.Common;
    using DorriNo.Common.Audit;
    using DorriNo.Common.Autofac;
    using DorriNo.Common.Db;
    using KellermanSoftware.CompareNetObjects;
    using log4net;
    using RalvoRix.Db;
    using RalvoRix.Db.Data;
    using RalvoRix.Db.Repositories;
    
    /// <summary>
    /// Service for dealing with device configuration
    /// </summary>
    [InstancePerRequest]
    public class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Factory that returns a settings repository for the requested access mode; each method
        /// asks for its own instance.
        /// </summary>
        private readonly Func<AccessMode, ISettingsRepository> settingsRepositoryProvider;
        private readonly Func<AccessMode, IDeviceInfoRepository> deviceInfoRepositoryProvider;
        private readonly ILog log;
        /// <summary>
        /// Shared per-request audit context; its Entry may be null, and then auditing is skipped.
        /// </summary>
        private IAuditContext auditContext;
    
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationService"/> class.
        /// </summary>
        /// <param name="settingsRepositoryProvider">Settings repo to get and save configuration</param>
        /// <param name="deviceInfoRepositoryProvider">Device info repo to get and save info</param>
        /// <param name="log">Logger</param>
        /// <param name="auditContext">audit log </param>
        public ConfigurationService(Func<AccessMode, ISettingsRepository> settingsRepositoryProvider, Func<AccessMode, IDeviceInfoRepository> deviceInfoRepositoryProvider, ILog log, IAuditContext auditContext)
        {
            this.settingsRepositoryProvider = settingsRepositoryProvider;
            this.deviceInfoRepositoryProvider = deviceInfoRepositoryProvider;
            this.log = log;
            this.auditContext = auditContext;
        }
    
        /// <summary>
        /// Gets the current device settings.
        /// </summary>
        /// <param name="indicatorId">The indicator id.</param>
        /// <returns>
        /// Device configuration information
        /// </returns>
        public Settings GetCurrentSettings(string indicatorId)
        {
            // Read-only lookup of the highest stored settings row for the indicator.
            return settingsRepositoryProvider(AccessMode.Read).GetLatestSettings(indicatorId);
        }
    
        /// <summary>
        /// Gets the device information.
        /// </summary>
        /// <param name="indicatorId">The indicator id.</param>
        /// <returns>
        /// Device information
        /// </returns>
        public DeviceInfo GetDeviceInfo(string indicatorId)
        {
            return deviceInfoRepositoryProvider(AccessMode.Read).Get(indicatorId);
        }
    
        /// <summary>
        /// Updates the device settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="source">The source of the update</param>
        /// <param name="userName">The user who made the change</param>
        public void UpdateSettings(Settings settings, SettingsSource source, string userName)
        {
            // Read-write repository because the chosen branch may add a new settings version.
            var settingsRepository = settingsRepositoryProvider(AccessMode.ReadWrite);
            var currentSettings = settingsRepository.GetLatestSettings(settings.IndicatorId);
            // Compared against the latest stored settings, which may be null for an indicator with
            // no settings yet.
            var result = CompareSettings(settings, source, currentSettings);
    
            // Indicator and user updates follow different rules about sync status; any other
            // source value is rejected before anything is written.
            switch (source)
            {
                case SettingsSource.Indicator:
                    this.SettingsFromIndicator(settings, result, currentSettings, settingsRepository, userName);
                    break;
                case SettingsSource.User:
                    this.SettingsFromUser(settings, result, settingsRepository, userName);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("source", source, null);
            }
        }
    
        /// <summary>
        /// Builds a comparison that ignores audit stamps, members marked as keys or with
        /// IgnoreCompareAttribute, and object type differences, so only real setting values count
        /// as changes.
        /// </summary>
        private static ComparisonResult CompareSettings(Settings settings, SettingsSource source, Settings currentSettings)
        {
            var excludeFields = new List<string>() { "CreatedDate", "CreatedBy", "UpdatedDate", "UpdatedBy" };
            if (source == SettingsSource.User)
            {
                // A user-sourced update leaves the password member out of the comparison, so a
                // password change alone does not make a user update count as different.
                excludeFields.Add("password");
            }
    
            var compareLogic = new CompareLogic
            {
                Config = new ComparisonConfig
                {
                    IgnoreObjectTypes = true,
                    AttributesToIgnore =
                    {
                        typeof(System.ComponentModel.DataAnnotations.KeyAttribute),
                        typeof(IgnoreCompareAttribute)
                    },
                    MembersToIgnore = excludeFields
                }
            };
            return compareLogic.Compare(settings, currentSettings);
        }
    
        private void SettingsFromUser(Settings settings, ComparisonResult result, ISettingsRepository settingsRepository, string userName)
        {
            // Nothing is written when the user's settings match the stored ones.
            if (!result.AreEqual)
            {
                // Someone changed the config on the server
                settings.Version = (settingsRepository.GetLatestVersion(settings.IndicatorId) ?? 0) + 1;
                // A server-side change has not reached the device yet, so it starts as not synced.
                settings.SyncStatus = SyncStatus.NotSynced;
                settingsRepository.Add(settings, userName, false);
                log.Debug(string.Format("Updated by user. Differences: {0}", result.DifferencesString));
                AuditSettings(settings);
            }
        }
    
        /// <summary>
        /// Adds the settings row to the audit entry with its version and sync status; returns
        /// quietly when no audit entry is active.
        /// </summary>
        private void AuditSettings(Settings settings)
        {
            EntryDto entryDto = auditContext.Entry;
            if (entryDto == null)
            {
                return;
            }
            entryDto.AddEntity(Entity.Types.IndicatorSettings, settings.Id.ToString(), settings.Version, settings.SyncStatus.ToString(), settings);
        }
    
    
        private void AuditDeviceInfo(DeviceInfo deviceInfo)
        {
            EntryDto entryDto = auditContext.Entry;
            if (entryDto == null)
            {
                return;
            }
            // Device info has no version, so -1 is passed in the version slot.
            entryDto.AddEntity(Entity.Types.Device, deviceInfo.IndicatorId, -1, deviceInfo.status.ToString(), deviceInfo);
        }
    
        /// <summary>
        /// Device reports fall into three cases: equal to the server copy, a genuine change made on
        /// the device, or a stale report while a server change is still pending.
        /// </summary>
        private void SettingsFromIndicator(Settings settings, ComparisonResult result, Settings currentSettings, ISettingsRepository settingsRepository, string userName)
        {
            if (result.AreEqual)
            {
                log.Info(string.Format("Settings on {0} are synchronized", settings.IndicatorId));
                // The device now matches the stored settings, so the stored row is marked synced
                // rather than a new version being added.
                currentSettings.SyncStatus = SyncStatus.Synced;
            }
            else if (currentSettings == null || currentSettings.SyncStatus == SyncStatus.Synced)
            {
                settings.Version = (settingsRepository.GetLatestVersion(settings.IndicatorId) ?? 0) + 1;
                // The values came from the device, so the new version is already in sync with it.
                settings.SyncStatus = SyncStatus.Synced;
                settingsRepository.Add(settings, userName, false);
                log.Debug(string.Format("Updated on indicator. Differences: {0}", result.DifferencesString));
                AuditSettings(settings);
            }
            else
            {
                // Someone had previously changed the server-side config which needs to be updated on the unit. The device is sending its old config.
                log.Debug(string.Format("Ignored. Settings are un-synchronized and should not be updated. Differences: {0}", result.DifferencesString));
            }
        }
    
        /// <inheritdoc />
        public void UpdateDeviceInfo(DeviceInfo deviceInfo, string userName)
        {
            IDeviceInfoRepository repo = deviceInfoRepositoryProvider(AccessMode.ReadWrite);
            // Upsert: an indicator without device info gets a new row, otherwise the existing row
            // is updated from the incoming values.
            DeviceInfo existing = repo.Get(deviceInfo.IndicatorId);
            if (existing == null)
            {
                repo.Add(deviceInfo, userName, false);
                AuditDeviceInfo(deviceInfo);
            }
            else
            {
                repo.Update(existing, deviceInfo, userName);
                AuditDeviceInfo(deviceInfo);
            }
        }
    
        /// <inheritdoc />
        public void UpdateSyncStatus(string indicatorId, SyncStatus syncStatus, string userName)
        {
            var settingsRepository = settingsRepositoryProvider(AccessMode.ReadWrite);
            var settings = settingsRepository.GetLatestSettings(indicatorId);
            // Status changes apply only to the latest settings version; an indicator with no
            // settings is just logged.
            if (settings != null)
            {
                log.Info(string.Format("Sync status of {0} is now {1}", indicatorId, syncStatus));
                settings.SyncStatus = syncStatus;
                settingsRepository.Update(settings, userName);
                AuditSettings(settings);
            }
            else
            {
                log.Info(string.Format("No configuration for {0} exists.", indicatorId));
            }
        }
    }
}
