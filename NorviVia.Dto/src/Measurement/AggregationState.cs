/*
 * Physical state of a sample, stored as uppercase strings such as "LIQUID", with Unknown as zero.
 */
using System.Runtime.Serialization;

namespace NorviVia.Dto.Measurement
{
    public enum AggregationState
    {
        /// <summary>
        /// Unknown has no EnumMember string, unlike the other four states.
        /// </summary>
        Unknown = 0,
        [EnumMember(Value = "LIQUID")]
        Liquid = 1,
        [EnumMember(Value = "GAS")]
        Gas = 2,
        [EnumMember(Value = "SOLID")]
        Solid = 3,
        [EnumMember(Value = "OTHER")]
        Other = 4,
    }

}
