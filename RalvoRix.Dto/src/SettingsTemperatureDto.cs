/*
 * Integer max and min temperatures. Nothing here checks that min is below max.
 */
namespace RalvoRix.Dto
{
    public class SettingsTemperatureDto
    {
        public int max { get; set; }
        public int min { get; set; }
    }
}
