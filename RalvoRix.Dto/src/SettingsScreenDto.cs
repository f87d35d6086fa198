/*
 * Screen type name with its pass limit.
 */
namespace RalvoRix.Dto
{
    public class SettingsScreenDto
    {
        public string screen_type { get; set; }
        public double screen_pass_limit { get; set; }
    }
}
