/*
 * Scan-start and auto-shutdown delays, stored as whole numbers.
 */
namespace RalvoRix.Dto
{
    public class SettingsDelayDto
    {
        public int scan_start { get; set; }
        public int auto_shutdown { get; set; }
    }
}
