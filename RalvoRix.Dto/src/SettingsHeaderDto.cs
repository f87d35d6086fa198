/*
 * Holds the settings format version as a string.
 */
namespace RalvoRix.Dto
{
    public class SettingsHeaderDto
    {
        public string formatVersion { get; set; }
    }
}
