/*
 * Network settings: Wi-Fi name and key, DHCP switches, a static address, mask and router, two DNS
 * servers and a server address. Every address is a plain string, so nothing here checks its
 * format.
 */
namespace RalvoRix.Dto
{
    public class SettingsNetworkWlanDto
    {
        public string ssid { get; set; }
        public string encryptionKey { get; set; }
    }

    public class SettingsNetworkDto
    {
        public SettingsNetworkWlanDto wlan { get; set; }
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
}
