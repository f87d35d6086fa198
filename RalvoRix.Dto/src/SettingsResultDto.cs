/*
 * Holds a single verification pass limit as a double.
 */
namespace RalvoRix.Dto
{
    public class SettingsResultDto
    {
        public double verify_pass_limit { get; set; }
    }
}
