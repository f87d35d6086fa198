namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// V1- Device Statuses
    /// </summary>
    public enum IndicatorStatusV1
    {
        /// <summary>
        /// Device is Idle and no errors
        /// </summary>
        Ok = 0,
        /// <summary>
        /// Device is in an unspecified error state.
        /// Device may not respond normally.
        /// </summary>
        UnspecifiedError = 1,
        /// <summary>
        /// Device was not able detect physical hardware properly.
        /// </summary>
        HardwareError = 2,
        /// <summary>
        /// Software component error.
        /// </summary>
        SoftwareError = 3,
        /// <summary>
        /// Device is Idle and no errors
        /// </summary>
        Idle = 4,
        /// <summary>
        /// Device is currently taking a measurement.
        /// The device will respond normally, but measurement will not be available after sending a 
        /// new measurement request.
        /// </summary>
        Measuring = 5,
        /// <summary>
        /// Device is rebooting.
        /// </summary>
        Rebooting = 6
    }
}
