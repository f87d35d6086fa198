/*
 * Command lifecycle states. New is zero and so the default.
 */
namespace RalvoRix.Dto
{
    public enum IndicatorCommandStatus
    {
        New = 0,
        Pending,
        Aborted,
        Rejected,
        Done,
        Processing,
        Error,
    }
}
