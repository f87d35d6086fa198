/*
 * Models a device configuration as a tree of entity tables. Settings is the root, unique per
 * indicator, version and template name, and references at most one row per section (network,
 * instrument, battery and so on) plus a list of users. Each section's key is also its foreign key
 * to the parent, so sections and their nested parts share the root's Id, while users get their own
 * Id and point back through SettingsId. DeviceInfo and its storage follow the same shared-key
 * pattern on indicator id. [IgnoreCompare] marks back-references, Version, SyncStatus and a few
 * other fields.
 */
using DorriNo.Common;
using DorriNo.Common.Db;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RalvoRix.Db.Data
{
    /// <summary>
    /// This enum is persisted as an integer, and Off is 0, the value an unset field holds.
    /// </summary>
    public enum AutoExposureType
    {
        Off = 0,
        Standard = 1,
        Extended = 2
    }

    /// <summary>
    /// Off is 0, so an unset laser_power reads as Off.
    /// </summary>
    public enum LaserPower
    {
        Off = 0,
        Low = 1,
        Medium = 2,
        High = 3
    }

    /// <summary>
    /// An unset SyncStatus is NotSynced, value 0.
    /// </summary>
    public enum SyncStatus
    {
        NotSynced = 0,
        Pending = 1,
        Synced = 2,
        Processing = 3,
        Failed = 4
    }

    public class Settings : BaseModel
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// This is the first column of the unique IX_Settings index over IndicatorId, Version and
        /// TemplateName. Rows ("A", 2, "T") and ("A", 3, "T") can coexist, but a second ("A", 2,
        /// "T") is rejected on save.
        /// </summary>
        [Index("IX_Settings", 0, IsUnique = true)]
        [MaxLength(128)]
        public string IndicatorId { get; set; }

        [IgnoreCompare]
        [Index("IX_Settings", 1, IsUnique = true)]
        public int Version { get; set; }

        /// <summary>
        /// TemplateName also has its own single-column index, apart from its place in IX_Settings.
        /// </summary>
        [Index("IX_Settings", 2, IsUnique = true)]
        [MaxLength(128)]
        [Index]
        public string TemplateName { get; set; }

        [IgnoreCompare]
        public SyncStatus SyncStatus { get; set; }

        /// <summary>
        /// The section properties are not virtual, so EF will not lazy-load them; they must be
        /// included in the query or loaded explicitly.
        /// </summary>
        public SettingsNetwork network { get; set; }
        public SettingsInstrument instrument { get; set; }
        public SettingsBattery battery { get; set; }
        public SettingsScreen screen { get; set; }
        public SettingsHeader header { get; set; }
        public SettingsDelay delay { get; set; }
        /// <summary>
        /// By EF convention, scalar names such as locale become column names, so renaming one
        /// changes the schema.
        /// </summary>
        public string locale { get; set; }
        public SettingsResult result { get; set; }
        public SettingsTime time { get; set; }
        /// <summary>
        /// This list is virtual, so EF can load users lazily; each user points back here through
        /// its own SettingsId.
        /// </summary>
        public virtual List<IndicatorUser> users { get; set; }
        public SettingsDisplay display { get; set; }
        public SettingsTemperature temperature { get; set; }
    }

    /// <summary>
    /// IndicatorId is the key, so an indicator has at most one DeviceInfo row.
    /// </summary>
    public class DeviceInfo : BaseModel
    {
        [Key]
        public string IndicatorId { get; set; }
        public IndicatorStatus status { get; set; }
        public string macAddress { get; set; }
        public string batteryLevel { get; set; }
        public double ambientTemperature { get; set; }
        public DeviceInfoStorage storage { get; set; }
        public string userId { get; set; }
        // Optional fields
        public System.DateTimeOffset calibrationDate { get; set; }
        public double chassisTemperature { get; set; }
        public int heartbeatInterval { get; set; }
        public double laserTemperature { get; set; }
    }

    /// <summary>
    /// The key is also the foreign key to DeviceInfo, and the required navigation makes DeviceInfo
    /// the principal, so storage cannot be saved without a matching DeviceInfo.
    /// </summary>
    public class DeviceInfoStorage
    {
        [Key]
        [ForeignKey("DeviceInfo")]
        public string IndicatorId { get; set; }

        [IgnoreCompare]
        [Required]
        public DeviceInfo DeviceInfo { get; set; }
        public string data { get; set; }
        public string system { get; set; }
        public string conf { get; set; }
    }

    /// <summary>
    /// Base class for the top-level settings sections. SettingsId is both key and foreign key, so a
    /// section for Settings 7 is stored with SettingsId 7 and needs that Settings row to exist.
    /// </summary>
    public class SettingsCommon
    {
        [Key]
        [ForeignKey("Settings")]
        public int SettingsId { get; set; }
        [IgnoreCompare]
        [Required]
        public Settings Settings { get; set; }
    }

    /// <summary>
    /// Nested under SettingsNetwork with the same shared-key pattern, so its SettingsId equals the
    /// network section's, which equals the root Settings Id.
    /// </summary>
    public class SettingsNetworkWlan
    {
        [Key]
        [ForeignKey("SettingsNetwork")]
        public int SettingsId { get; set; }
        [IgnoreCompare]
        [Required]
        public SettingsNetwork SettingsNetwork { get; set; }

        public string ssid { get; set; }
        [IgnoreCompare]
        public string encryptionKey { get; set; }
    }

    public class SettingsNetwork : SettingsCommon
    {
        public SettingsNetworkWlan wlan { get; set; }
        public bool dnsFromDhcp { get; set; }
        public string defaultRouter { get; set; }
        public string dns1 { get; set; }
        public bool useDhcp { get; set; }
        public string netMask { get; set; }
        public string dns2 { get; set; }
        public string subnetName { get; set; }
        public string ipAddress { get; set; }
        public string dorrinoServer { get; set; }
    }

    /// <summary>
    /// Uses the same shared-key pattern, one level under SettingsInstrument.
    /// </summary>
    public class SettingsInstrumentAddSubstance
    {
        [Key]
        [ForeignKey("SettingsInstrument")]
        public int SettingsId { get; set; }
        [IgnoreCompare]
        [Required]
        public SettingsInstrument SettingsInstrument { get; set; }

        public int repeat { get; set; }
    }

    /// <summary>
    /// This sits three levels down: Settings 7 leads to instrument 7, then scan 7, then auto
    /// exposure 7, with each key pointing to its parent's.
    /// </summary>
    public class SettingsInstrumentScanAutoExposure
    {
        [Key]
        [ForeignKey("SettingsInstrumentScan")]
        public int SettingsId { get; set; }
        [IgnoreCompare]
        [Required]
        public SettingsInstrumentScan SettingsInstrumentScan { get; set; }

        public AutoExposureType type { get; set; }
    }

    public class SettingsInstrumentScan
    {
        [Key]
        [ForeignKey("SettingsInstrument")]
        public int SettingsId { get; set; }
        [IgnoreCompare]
        [Required]
        public SettingsInstrument SettingsInstrument { get; set; }

        /// <summary>
        /// Non-virtual like the other nested parts, so it is not lazy-loaded.
        /// </summary>
        public SettingsInstrumentScanAutoExposure auto_exposure { get; set; }
        public LaserPower laser_power { get; set; }
        public double time { get; set; }
    }

    public class SettingsInstrument : SettingsCommon
    {
        public SettingsInstrumentAddSubstance add_substance { get; set; }
        public SettingsInstrumentScan scan { get; set; }
        public int calibration_validity_time { get; set; }
    }

    public class SettingsBattery : SettingsCommon
    {
        public double maxUsbCurrent { get; set; }
    }

    public class SettingsScreen : SettingsCommon
    {
        public string screen_type { get; set; }
        public double screen_pass_limit { get; set; }
    }

    public class SettingsHeader : SettingsCommon
    {
        public string formatVersion { get; set; }
    }

    public class SettingsDelay : SettingsCommon
    {
        public int scan_start { get; set; }
        public int auto_shutdown { get; set; }
    }

    public class SettingsResult : SettingsCommon
    {
        public double verify_pass_limit { get; set; }
    }

    public class SettingsTime : SettingsCommon
    {
        public PersistableStringCollection ntpServers { get; set; }
        public string timeZone { get; set; }
        public bool enableNtp { get; set; }
    }

    /// <summary>
    /// UserId is the key and the foreign key to IndicatorUser.Id, an int, and is separate from the
    /// string user_id on IndicatorUser.
    /// </summary>
    public class IndicatorUserInfo
    {
        [Key]
        [ForeignKey("IndicatorUser")]
        public int UserId { get; set; }
        [IgnoreCompare]
        [Required]
        public IndicatorUser IndicatorUser { get; set; }

        public string family_name { get; set; }
        public string given_name { get; set; }
    }

    /// <summary>
    /// Shares IndicatorUser's Id in the same way; the two nullable flags can be null, while the
    /// others default to false.
    /// </summary>
    public class IndicatorUserPrivileges
    {
        [Key]
        [ForeignKey("IndicatorUser")]
        public int UserId { get; set; }
        [IgnoreCompare]
        [Required]
        public IndicatorUser IndicatorUser { get; set; }

        public bool scan_settings { get; set; }
        public bool usb_conf_write { get; set; }
        public bool add_substance { get; set; }
        public bool change_language { get; set; }
        public bool usb_conf_read { get; set; }
        public bool factory_reset { get; set; }
        public bool time_date { get; set; }

        // Optional fields
        public bool? remove_measurement { get; set; }
        public bool? pair_with_server { get; set; }
    }

    /// <summary>
    /// Unlike the sections, a user has its own key and SettingsId is an ordinary foreign key, so
    /// one Settings can hold many users.
    /// </summary>
    public class IndicatorUser
    {
        [Key]
        public int Id { get; set; }

        [ForeignKey("Settings")]
        [IgnoreCompare]
        public int SettingsId { get; set; }
        [IgnoreCompare]
        [Required]
        public Settings Settings { get; set; }

        public IndicatorUserInfo user_info { get; set; }
        public IndicatorUserPrivileges privileges { get; set; }

        // Optional fields
        public string password { get; set; }
        public System.DateTime? password_expiry_date { get; set; }
        public bool account_locked { get; set; }
        public string user_id { get; set; }
    }

    /// <summary>
    /// Base class for the display subsections, keyed by SettingsDisplay's SettingsId, which itself
    /// equals the root Settings Id.
    /// </summary>
    public class SettingsDisplayCommon
    {
        [Key]
        [ForeignKey("SettingsDisplay")]
        public int SettingsId { get; set; }
        [IgnoreCompare]
        [Required]
        public SettingsDisplay SettingsDisplay { get; set; }
    }

    public class SettingsDisplayDelay : SettingsDisplayCommon
    {
        public int dim { get; set; }
        public int off { get; set; }
    }

    public class SettingsDisplayBacklight : SettingsDisplayCommon
    {
        public double on { get; set; }
        public double dimmed { get; set; }
    }

    public class SettingsDisplay : SettingsCommon
    {
        public SettingsDisplayDelay delay { get; set; }
        public SettingsDisplayBacklight backlight { get; set; }
    }

    public class SettingsTemperature : SettingsCommon
    {
        public int max { get; set; }
        public int min { get; set; }
    }
}
