/*
 * User accounts nested in SettingsDto.users, with name info, privilege flags, password, expiry
 * date, lock flag and user id. The snake_case property names are also the JSON field names,
 * because no attribute renames them.
 */
using Newtonsoft.Json;
using System;

namespace RalvoRix.Dto
{
    public class IndicatorUserInfoDto
    {
        public String family_name { get; set; }
        public String given_name { get; set; }
    }

    public class IndicatorUserPrivilegesDto
    {
        public Boolean scan_settings { get; set; }
        public Boolean usb_conf_write { get; set; }
        public Boolean add_substance { get; set; }
        public Boolean change_language { get; set; }
        public Boolean usb_conf_read { get; set; }
        public Boolean factory_reset { get; set; }
        public Boolean time_date { get; set; }
        /// <summary>
        /// NullValueHandling.Ignore drops this field from serialized output when it is null. The
        /// plain bool flags above cannot be null, so they carry no such setting.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Boolean? remove_measurement { get; set; }
        /// <summary>
        /// Same rule as remove_measurement: left out of the output when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Boolean? pair_with_server { get; set; }
    }

    public class IndicatorUserDto
    {
        public IndicatorUserInfoDto user_info { get; set; }
        public IndicatorUserPrivilegesDto privileges { get; set; }
        public String password { get; set; }
        /// <summary>
        /// Null when no expiry date is set.
        /// </summary>
        public DateTime? password_expiry_date { get; set; }
        public Boolean account_locked { get; set; }
        public String user_id { get; set; }
    }
}
