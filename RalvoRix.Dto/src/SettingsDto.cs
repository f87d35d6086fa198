/*
 * Root of the settings tree, with one nested object per area plus locale, user accounts and a sync
 * state. With default Newtonsoft settings, the lower-case property names are the JSON names.
 * SyncStatus is the only PascalCase one. SettingsTemplateDto inherits all of these fields.
 */
using System.Collections.Generic;

namespace RalvoRix.Dto
{
    public class SettingsDto
    {
        /// <summary>
        /// Starts as NotSynced (zero) when unset.
        /// </summary>
        public SyncStatus SyncStatus { get; set; }
        public SettingsNetworkDto network { get; set; }
        public SettingsInstrumentDto instrument { get; set; }
        public SettingsBatteryDto battery { get; set; }
        public SettingsScreenDto screen { get; set; }
        public SettingsHeaderDto header { get; set; }
        public SettingsDelayDto delay { get; set; }
        public string locale { get; set; }
        public SettingsResultDto result { get; set; }
        public SettingsTimeDto time { get; set; }
        public List<IndicatorUserDto> users { get; set; }
        public SettingsDisplayDto display { get; set; }
        public SettingsTemperatureDto temperature { get; set; }
    }
}
