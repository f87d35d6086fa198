/*
 * Laser power levels, numbered 0 (Off, the default) to 3 (High).
 */
namespace RalvoRix.Dto
{
    public enum LaserPower
    {
        Off = 0,
        Low,
        Medium,
        High,
    }
}
