/*
 * Direction of the shift: none, positive or negative, each stored as an uppercase string.
 */
using System.Runtime.Serialization;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Matching spectrum crosscorrelation shifts.
    /// </summary>
    public enum ResultShift
    {
        /// <summary>
        /// Unknown is the zero default and is separate from None, which has value 1.
        /// </summary>
        Unknown = 0,
        [EnumMember(Value = "NONE")]
        None = 1,
        [EnumMember(Value = "POSITIVE")]
        Positive = 2,
        [EnumMember(Value = "NEGATIVE")]
        Negative = 3
    }

}
