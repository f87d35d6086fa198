/*
 * Kind of extra substance information, GHS or custom, stored as lowercase strings unlike the
 * uppercase ones nearby.
 */
using System.Runtime.Serialization;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// SubSubstance additional information types
    /// </summary>
    public enum SubstanceInformationTypeV1
    {
        Unknown = 0,
        [EnumMember(Value = "ghs")]
        Ghs = 1,
        [EnumMember(Value = "custom")]
        Custom = 2
    }
}
