/*
 * Time settings: a list of NTP servers, a time zone name and a switch that enables NTP.
 */
using System.Collections.Generic;

namespace RalvoRix.Dto
{
    public class SettingsTimeDto
    {
        public List<string> ntpServers { get; set; }
        public string timeZone { get; set; }
        public bool enableNtp { get; set; }
    }
}
