/*
 * Contract for reading an indicator's current settings and device info and for updating settings,
 * device info and sync status, each update tagged with a user name.
 */
using RalvoRix.Db.Data;

namespace RalvoRix.Services
{
    public interface IConfigurationService
    {
        Settings GetCurrentSettings(string indicatorId);
        DeviceInfo GetDeviceInfo(string indicatorId);
        void UpdateSettings(Settings settings, SettingsSource source, string userName);
        void UpdateDeviceInfo(DeviceInfo deviceInfo, string userName);
        void UpdateSyncStatus(string indicatorId, SyncStatus syncStatus, string userName);
    }
}
