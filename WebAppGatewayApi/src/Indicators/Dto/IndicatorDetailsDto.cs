/*
 * Pairs the gateway's web configuration with heartbeat and sync status types used unchanged from
 * the indicator service's DTO namespace.
 */
using RalvoRix.Dto;

namespace WebAppGatewayApi.Indicators.Dto
{
    public class IndicatorDetailsDto
    {
        public string Tag { get; set; }
        public string ContactInfo { get; set; }
        public bool IsOnline { get; set; }
        public IndicatorConfigurationWebDto Configuration { get; set; }
        public HeartbeatDto Heartbeat { set; get; }
        public SyncStatus SyncStatus { set; get; }
    }
}
