/*
 * Result identifiers for a measurement, stored as uppercase strings; Unknown is the zero default
 * and has no string.
 */
using System.Runtime.Serialization;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Result Identifiers.
    /// </summary>
    public enum ResultId
    {
        Unknown = 0,
        /// <summary>
        /// The stored strings do not always echo the member names: Failed is stored as "FAIL".
        /// </summary>
        [EnumMember(Value = "NO_MATCH")]
        NoMatch = 1,
        [EnumMember(Value = "NEGATIVE_MATCH")]
        NegativeMatch = 2,
        /// <summary>
        /// Total match
        /// </summary>
        [EnumMember(Value = "POSITIVE_MATCH")]
        PositiveMatch = 3,
        /// <summary>
        /// Verify fail
        /// </summary>
        [EnumMember(Value = "FAIL")]
        Failed = 4,
        [EnumMember(Value = "SINGLE_MATCH")]
        SingleMatch = 5,
        [EnumMember(Value = "MIX_MATCH")]
        MixMatch = 6,
        [EnumMember(Value = "OK")]
        Ok = 7
    };
}
