using System.Runtime.Serialization;

namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// Values rise with power: 0 is off, then 40, 60 and 80 mW. Text names are lowercase, unlike
    /// most enums here.
    /// </summary>
    public enum LaserPowerV1
    {
        /// <summary>
        /// Laser is Off, 0% Power.  Device and Measurement Ids cannot be read. 
        /// </summary>
        [EnumMember(Value = "off")]
        Off = 0,
        /// <summary>
        /// Low Power, 40 mW
        /// </summary>
        [EnumMember(Value = "low")]
        Low = 1,
        /// <summary>
        /// Medium Power, 60 mW
        /// </summary>
        [EnumMember(Value = "medium")]
        Medium = 2,
        /// <summary>
        /// High Power, 80 mW
        /// </summary>
        [EnumMember(Value = "high")]
        High = 3
    }
}
