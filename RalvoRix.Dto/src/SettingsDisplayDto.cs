/*
 * Display settings built from two nested parts: integer dim and off delays, and double backlight
 * levels for the on and dimmed states. SettingsDto reaches it as display.
 */
namespace RalvoRix.Dto
{
    public class SettingsDisplayDelayDto
    {
        public int dim { get; set; }
        public int off { get; set; }
    }

    public class SettingsDisplayBacklightDto
    {
        public double on { get; set; }
        public double dimmed { get; set; }
    }

    public class SettingsDisplayDto
    {
        public SettingsDisplayDelayDto delay { get; set; }
        public SettingsDisplayBacklightDto backlight { get; set; }
    }
}
