/*
 * Screen settings for the web, with screen_type held as a byte bit field.
 */
using RalvoRix.Dto;

namespace WebAppGatewayApi.Indicators.Dto
{
    public class SettingsScreenWebDto
    {
        public byte screen_type { get; set; }
        public double screen_pass_limit { get; set; }
    }
}
