using System.Runtime.Serialization;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Measurement types.
    /// </summary>
    public enum SpectrumTypeV1
    {
        /// <summary>
        /// Deprecated value. Before identify this type existed, and all measurements of type 1 were identify.
        /// </summary>
        [EnumMember(Value = "1")]
        RamanSpectrum = 1,
        /// <summary>
        /// Identify
        /// </summary>
        [EnumMember(Value = "2")]
        Identify = 2,
        /// <summary>
        /// Verification
        /// </summary>
        [EnumMember(Value = "3")]
        Verify = 3,
        /// <summary>
        /// Device calibration
        /// </summary>
        [EnumMember(Value = "4")]
        Calibrate = 4,
        /// <summary>
        /// Internal add new substance use
        /// </summary>
        [EnumMember(Value = "5")]
        AddNewSubstance = 5,
        /// <summary>
        /// Chemical Sample ranking
        /// </summary>
        [EnumMember(Value = "6")]
        Screen = 6,
        /// <summary>
        /// Not a real spectrum. Used for internal purposes only.
        /// </summary>
        RecordObsolete = 1000000,
    };
}
