/*
 * Carries a single firmware version string.
 */
using System;

namespace WebAppGatewayApi.Indicators.Dto
{
    public class FirmwareVersionDto
    {
        public String Version { get; set; }
    }
}
