using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// Represents the network settings of an indicator.
    /// </summary>
    public class SettingsNetworkWlanV1Dto
    {
        /// <summary>
        /// The identifier of the WIFI network that the indicator should connect to.
        /// </summary>
        public string ssid { get; set; }

        /// <summary>
        /// The wepkey of the WIFI network that the indicator should connect to.
        /// </summary>
        public string encryptionKey { get; set; }
    }

    /// <summary>
    /// Represents the network settings of an indicator.
    /// </summary>
    public class SettingsNetworkV1Dto
    {
        /// <summary>
        /// WLAN settings of the indicator: the ssid and encryptionKey it should join. This member
        /// has no JsonProperty attribute, so Newtonsoft.Json's default naming writes the name as it
        /// stands. "wlan" and the other lower-case member names in this file are therefore the JSON
        /// keys, and renaming or recasing a member changes the JSON exchanged. Keys that need
        /// characters C# cannot use, such as "laser-power" and "scan-start", are mapped explicitly
        /// instead. A null value is still written as "wlan": null under the default null handling.
        /// In contrast, remove_measurement and pair_with_server are left out of the JSON when null.
        /// </summary>
        public SettingsNetworkWlanV1Dto wlan { get; set; }

        /// <summary>
        /// DNS from DHCP? Example: False
        /// </summary>
        public bool dnsFromDhcp { get; set; }

        /// <summary>
        /// Default router. Example: "10.0.0.1"
        /// </summary>
        public string defaultRouter { get; set; }

        /// <summary>
        /// DNS 1. Example: "10.0.0.1"
        /// </summary>
        public string dns1 { get; set; }

        /// <summary>
        /// Use DHCP? Example: True
        /// </summary>
        public bool useDhcp { get; set; }

        /// <summary>
        /// Netmask. Example: "255.255.255.0"
        /// </summary>
        public string netMask { get; set; }

        /// <summary>
        /// DNS 2. Example: "10.0.0.1"
        /// </summary>
        public string dns2 { get; set; }

        /// <summary>
        /// Subnet name. Example: "WIFI"
        /// </summary>
        public string subnetName { get; set; }

        /// <summary>
        /// IP Address. Example: "10.0.0.144"
        /// </summary>
        public string ipAddress { get; set; }

        /// <summary>
        /// Dorrino server host name. Example: "dorrino"
        /// </summary>
        public string dorrinoServer { get; set; }
    }

    /// <summary>
    /// Represents the parameters for adding a substance on the Indicator.
    /// </summary>
    public class SettingsInstrumentAddSubstanceV1Dto
    {
        /// <summary>
        /// 0 - run it only one time, 1 - run it continious. Example: 0
        /// </summary>
        public int repeat { get; set; }
    }

    /// <summary>
    /// Represents the auto exposure settings of the indicator.
    /// </summary>
    public class SettingsInstrumentScanAutoExposureV1Dto
    {
        /// <summary>
        /// Enable the use of auto exposure. Example: true
        /// </summary>
        public bool enable { get; set; }

        /// <summary>
        /// The type of auto exposure algorithm used. Example: STANDARD
        /// </summary>
        public AutoExposureTypeV1 type { get; set; }
    }

    /// <summary>
    /// Represents the scan settings of the indicator.
    /// </summary>
    public class SettingsInstrumentScanV1Dto
    {
        /// <summary>
        /// Auto exposure settings.
        /// </summary>
        public SettingsInstrumentScanAutoExposureV1Dto auto_exposure { get; set; }

        /// <summary>
        /// Laser output power settings.
        /// </summary>
        [JsonProperty(PropertyName = "laser-power")]
        public LaserPowerV1 laser_power { get; set; }

        /// <summary>
        /// Measurement exposure time in seconds. Example: 2.5
        /// </summary>
        public double time { get; set; }
    }

    /// <summary>
    /// Represents instrument level settings of the indicator.
    /// </summary>
    public class SettingsInstrumentV1Dto
    {
        /// <summary>
        /// Add substance settings.
        /// </summary>
        public SettingsInstrumentAddSubstanceV1Dto add_substance { get; set; }

        /// <summary>
        /// Scan settings.
        /// </summary>
        public SettingsInstrumentScanV1Dto scan { get; set; }

        /// <summary>
        /// The factory calibration will be cleared if not used in this amount of seconds.
        /// Example: 3600
        /// </summary>
        public int calibration_validity_time { get; set; }
    }

    /// <summary>
    /// Battery settings of the indicator.
    /// </summary>
    public class SettingsBatteryV1Dto
    {
        /// <summary>
        /// Max USB Input current. Can be any value between 100 and 2500. Example: 900 (0.9 Amps)
        /// </summary>
        public double maxUsbCurrent { get; set; }
    }

    /// <summary>
    /// Screen settings.
    /// </summary>
    public class SettingsScreenV1Dto
    {
        /// <summary>
        /// Screen type, redundant value, default setting assumed. Example: "ShorterPayload"
        /// </summary>
        public string screen_type { get; set; }

        /// <summary>
        /// Screen pass limit (Currently unavailable). Example: 75.0
        /// </summary>
        public double screen_pass_limit { get; set; }
    }

    /// <summary>
    /// Header settings of the indicator. These are not used.
    /// </summary>
    public class SettingsHeaderV1Dto
    {
        /// <summary>
        /// v1 Example: "v1"
        /// </summary>
        public string formatVersion { get; set; }
    }

    /// <summary>
    /// Delay settings.
    /// </summary>
    public class SettingsDelayV1Dto
    {
        /// <summary>
        /// The scan start delay. Default: 1 second.
        /// </summary>
        [JsonProperty(PropertyName = "scan-start")]
        public int scan_start { get; set; }

        /// <summary>
        /// Set to 0 to disable. Default: 0
        /// </summary>
        [JsonProperty(PropertyName = "auto-shutdown")]
        public int auto_shutdown { get; set; }
    }

    /// <summary>
    /// Results settings.
    /// </summary>
    public class SettingsResultV1Dto
    {
        /// <summary>
        /// Verify pass limit. Obsolete.
        /// </summary>
        public double verify_pass_limit { get; set; }
    }


    /// <summary>
    /// Time settings.
    /// </summary>
    public class SettingsTimeV1Dto
    {
        /// <summary>
        /// List of addresses of ntp servers. These will be used if connection to host is possible.
        /// </summary>
        public List<string> ntpServers { get; set; }
        
        /// <summary>
        /// The time zone used on the indicator. Formatted according to the IANA Time Zone Database, also
        /// known as the tz database. Example: "Europe/Stockholm".
        /// </summary>
        public string timeZone { get; set; }

        /// <summary>
        /// Whether to synchronize time towards an NTP server or not.
        /// </summary>
        public bool enableNtp { get; set; }
    }

    /// <summary>
    /// Represents information about an indicator user.
    /// </summary>
    public class IndicatorUserInfoV1Dto
    {
        /// <summary>
        /// User family name. Example: "Vader"
        /// </summary>
        public string family_name { get; set; }

        /// <summary>
        /// User given name. Example: "Darth"
        /// </summary>
        public string given_name { get; set; }
    }

    /// <summary>
    /// Represents the privileges of an indicator user.
    /// </summary>
    public class IndicatorUserPrivilegesV1Dto
    {
        /// <summary>
        /// Modify scan settings, obsolete. Example: false
        /// </summary>
        public bool scan_settings { get; set; }

        /// <summary>
        /// Manage USB storages, obsolete. Example: false
        /// </summary>
        public bool usb_conf_write { get; set; }

        /// <summary>
        /// Is user allowed to add substance. Example: true
        /// </summary>
        public bool add_substance { get; set; }

        /// <summary>
        /// Is user allowed to change language in device UI, obsolete. Example: true
        /// </summary>
        public bool change_language { get; set; }

        /// <summary>
        /// Read configuration from USB storage, obsolete. Example: false
        /// </summary>
        public bool usb_conf_read { get; set; }

        /// <summary>
        /// Perform factory reset, obsolete. Example: false
        /// </summary>
        public bool factory_reset { get; set; }

        /// <summary>
        /// Change time and date, obsolete. Example: false
        /// </summary>
        public bool time_date { get; set; }

        /// <summary>
        /// Admin privilege, obsolete. Example: false
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? remove_measurement { get; set; }

        /// <summary>
        /// Allow pairing with servers, obsolete. Example: true
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? pair_with_server { get; set; }
    }

    /// <summary>
    /// Represents a user on the indicator.
    /// </summary>
    public class IndicatorUserV1Dto
    {
        /// <summary>
        /// User information.
        /// </summary>
        public IndicatorUserInfoV1Dto user_info { get; set; }

        /// <summary>
        /// User privileges.
        /// </summary>
        public IndicatorUserPrivilegesV1Dto privileges { get; set; }

        /// <summary>
        /// The users password.
        /// </summary>
        public string password { get; set; }

        /// <summary>
        /// The date then the users password will expire, data forma: "yyyy-mm-dd".
        /// </summary>
        public string password_expiry_date { get; set; }

        /// <summary>
        /// Is the user account locked.
        /// </summary>
        public bool account_locked { get; set; }

        /// <summary>
        /// User ID on the indicator.
        /// </summary>
        public string user_id { get; set; }
    }

    /// <summary>
    /// Delay settings of the display.
    /// </summary>
    public class SettingsDisplayDelayV1Dto
    {
        /// <summary>
        /// The number of seconds before the display should dim back-light intensity. Default: 10.
        /// </summary>
        public int dim { get; set; }

        /// <summary>
        /// The number of seconds before the back-light should be turned off. Default: 60.
        /// </summary>
        public int off { get; set; }
    }

    /// <summary>
    /// Back-light settings of the display.
    /// </summary>
    public class SettingsDisplayBacklightV1Dto
    {
        /// <summary>
        /// Back-light intensity to use when the display is on. Can be any value between 0.0 and 1.0.
        /// Default: 1.0.
        /// </summary>
        public double on { get; set; }

        /// <summary>
        /// Back-light intensity to use when the display is about to dim. Can be any value between 0.0
        /// and 1.0. Default: 0.2.
        /// </summary>
        public double dimmed { get; set; }
    }

    /// <summary>
    /// Display settings.
    /// </summary>
    public class SettingsDisplayV1Dto
    {
        /// <summary>
        /// Delay settings.
        /// </summary>
        public SettingsDisplayDelayV1Dto delay { get; set; }

        /// <summary>
        /// Back-light setting.
        /// </summary>
        public SettingsDisplayBacklightV1Dto backlight { get; set; }
    }

    /// <summary>
    /// Temperature settings of the indicator.
    /// </summary>
    public class SettingsTemperatureV1Dto
    {
        /// <summary>
        /// The maximum temperature (in Celsius) allowed within the unit before the sensor should be put into
        /// protective mode. Need to include hysteresis. Integer
        /// </summary>
        public int max { get; set; }

        /// <summary>
        /// Minimum temperature (in Celsius) allowed within the unit before the sensor should be put into
        /// protective mode. Need to include hysteresis. Integer
        /// </summary>
        public int min { get; set; }
    }

    /// <summary>
    /// Indicator settings.
    /// </summary>
    public class SettingsV1Dto
    {
        /// <summary>
        /// Network settings.
        /// </summary>
        public SettingsNetworkV1Dto network { get; set; }

        /// <summary>
        /// Indicator level settings.
        /// </summary>
        public SettingsInstrumentV1Dto instrument { get; set; }

        /// <summary>
        /// Battery settings.
        /// </summary>
        public SettingsBatteryV1Dto battery { get; set; }

        /// <summary>
        /// Screen settings. Deprecated?
        /// </summary>
        public SettingsScreenV1Dto screen { get; set; }

        /// <summary>
        /// Header settings.
        /// </summary>
        public SettingsHeaderV1Dto header { get; set; }

        /// <summary>
        /// Delay settings.
        /// </summary>
        public SettingsDelayV1Dto delay { get; set; }

        /// <summary>
        /// Locale, also containing UI language information. Example: "c|SE.V1.SVE"
        /// </summary>
        public string locale { get; set; }

        /// <summary>
        /// Result settings.
        /// </summary>
        public SettingsResultV1Dto result { get; set; }

        /// <summary>
        /// Time settings.
        /// </summary>
        public SettingsTimeV1Dto time { get; set; }

        /// <summary>
        /// Display settings.
        /// </summary>
        public SettingsDisplayV1Dto display { get; set; }

        /// <summary>
        /// Temperature settings.
        /// </summary>
        public SettingsTemperatureV1Dto temperature { get; set; }
    }

    /// <summary>
    /// Represents the state of a storage.
    /// </summary>
    public class DeviceInfoStorageV1Dto
    {
        /// <summary>
        /// UUID of the data storage.
        /// </summary>
        public string data { get; set; }

        /// <summary>
        /// UUID of the system storage.
        /// </summary>
        public string system { get; set; }

        /// <summary>
        /// UUID of the configuration storage.
        /// </summary>
        public string conf { get; set; }
    }

    /// <summary>
    /// Represents information about the indicator.
    /// </summary>
    public class DeviceInfoV1Dto
    {
        /// <summary>
        /// Indicator status. Example: "ON".
        /// </summary>
        public IndicatorStatusV1 status { get; set; }

        /// <summary>
        /// The MAC address of the indicator. Example: "01:23:45:67:89:AB".
        /// </summary>
        public string macAddress { get; set; }

        /// <summary>
        /// The battery level. Example: "8".
        /// </summary>
        public string batteryLevel { get; set; }

        /// <summary>
        /// The ambient temperature. Example: "21.7".
        /// </summary>
        public double? ambientTemperature { get; set; }

        /// <summary>
        /// Information about internal storages.
        /// </summary>
        public DeviceInfoStorageV1Dto storage { get; set; }

        /// <summary>
        /// The ID of the current user logged into the indicator. Example: "5d942a6e-cac3-469d-8c70-293234eab6f7"
        /// </summary>
        public string userId { get; set; }

        /// <summary>
        /// Calibration date of the indicator. Example: "2018-04-25T10:35:00.4180000+02:00".
        /// </summary>
        public DateTimeOffset calibrationDate { get; set; }

        /// <summary>
        /// The chassis temperature. Example: "29.7".
        /// </summary>
        public double? chassisTemperature { get; set; }

        /// <summary>
        /// Heartbeat interval. Example: 15.
        /// </summary>
        public int heartbeatInterval { get; set; }

        /// <summary>
        /// The laser temperature. Example: "31.7".
        /// </summary>
        public double? laserTemperature { get; set; }
    }
}
