using System.Runtime.Serialization;

namespace NorviVia.Dto.Indicator
{
    #region indicator
    /// <summary>
    /// Represents the status of an indicator command.
    /// </summary>
    public enum IndicatorCommandStatusV1
    {
        /// <summary>
        /// New command that has not been seen by the indicator.
        /// </summary>
        [EnumMember(Value = "new")] New,

        /// <summary>
        /// The indicator has seen the command, but not done it yet.
        /// </summary>
        [EnumMember(Value = "pending")] Pending,

        /// <summary>
        /// The indicator is finishing a command that was interrupted by updateConfiguration.
        /// </summary>
        [EnumMember(Value = "aborted")] Aborted,
            
        /// <summary>
        /// When command can't start.
        /// </summary>
        [EnumMember(Value = "rejected")] Rejected,

        /// <summary>
        /// The indicator has successfully performed the command.
        /// </summary>
        [EnumMember(Value = "done")] Done,

        /// <summary>
        /// Heartbeat indicates that it is processing the command.
        /// </summary>
        [EnumMember(Value = "processing")] Processing,

        /// <summary>
        /// Error when performing the command.
        /// </summary>
        [EnumMember(Value = "error")] Error,
    }

    /// <summary>
    /// Represents the auto exposure type.
    /// </summary>
    public enum AutoExposureTypeV1
    {
        /// <summary>
        /// Unknown type.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// No Auto Exposure.
        /// </summary>
        [EnumMember(Value = "off")]
        Off = 0,

        /// <summary>
        /// Standard Auto Exposure. Substance dependent, will adjust exposure time based on substance.
        /// </summary>
        [EnumMember(Value = "standard")]
        Standard = 1,

        /// <summary>
        /// Extended Auto Exposure. Substance dependent, but will increase the range even for weak samples with a
        /// risk for longer exposure times.
        /// </summary>
        [EnumMember(Value = "extended")]
        Extended = 2
    }
    #endregion
}
