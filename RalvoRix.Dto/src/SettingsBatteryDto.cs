/*
 * Battery settings, holding only a maximum USB current.
 */
namespace RalvoRix.Dto
{
    public class SettingsBatteryDto
    {
        public double maxUsbCurrent { get; set; }
    }
}
