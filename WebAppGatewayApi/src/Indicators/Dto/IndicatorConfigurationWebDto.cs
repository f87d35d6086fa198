/*
 * Web form of an indicator's configuration, which AutoMapper fills from the service's
 * configuration DTO by member name.
 */
using System;
using RalvoRix.Dto;

namespace WebAppGatewayApi.Indicators.Dto
{
    public class IndicatorConfigurationWebDto
    {
        public DateTime Timestamp { get; set; }
        public SettingsWebDto Settings { get; set; }
        public String IndicatorId { get; set; }
        public DeviceInfoWebDto DeviceInfo { get; set; }
    }
}
