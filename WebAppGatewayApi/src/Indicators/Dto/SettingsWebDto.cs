using RalvoRix.Dto;

namespace WebAppGatewayApi.Indicators.Dto
{
    /// <summary>
    /// Model represents device settings.
    /// </summary>
    public class SettingsWebDto
    {
        /// <summary>
        /// Device protocol version
        /// </summary>
        public string protocol_version { get; set; }

        /// <summary>
        /// Auto signin mode: 0 - no auto signin, 1 - auto signin to ldap
        /// </summary>
        public int auto_signin_mode { get; set; }

        /// <summary>
        /// Minimal voltage for APCS fan
        /// </summary>
        public byte mincoolvolt { get; set; }

        /// <summary>
        /// Stop volume for APCS fan
        /// </summary>
        public int fanstopvol { get; set; }

        /// <summary>
        /// Full cooling volume for fan
        /// </summary>
        public byte fanfullcoolvol { get; set; }

        /// <summary>
        /// Bool value indicating if Windows authentication is enabled
        /// </summary>
        public bool ldap_enabled { get; set; }

        /// <summary>
        /// Bool value indicating weather Government/SBU
        /// </summary>
        public bool gft_enabled { get; set; }

        /// <summary>
        /// True/False value indicating weather export protection lock is turned ON/OFF
        /// </summary>
        public bool epl_enabled { get; set; }

        /// <summary>
        /// True/False value indicating weather Gouvernment/SBU warning message is turned ON/OFF
        /// </summary>
        public bool gft_warning { get; set; }

        /// <summary>
        /// GFT transparency level: 0(35 percent) - 90(100 percent)
        /// </summary>
        public byte gft_level { get; set; }

        /// <summary>
        /// Governor setting: 0=silent, 1=standard, 2=advanced.
        /// </summary>
        public int gov_setting { get; set; }

        /// <summary>
        /// Measurement Screen settings
        /// </summary>
        public SettingsScreenWebDto main { get; set; }

        /// <summary>
        /// Device time in UTC time.
        /// ISO 8601 date/time format: {date}T{time}Z
        /// </summary>
        public string date_and_time { get; set; }
    }
}
