/*
 * Indicator status codes. Ok is zero and so the default.
 */
namespace RalvoRix.Dto
{
    public enum IndicatorStatus
    {
        Ok = 0,
        UnspecifiedError,
        HardwareError,
        SoftwareError,
        Idle,
        Measuring,
        Rebooting,
        Processing,
    }

}
