/*
 * States of a library on an indicator. New is zero and so the default.
 */
namespace RalvoRix.Dto
{
    public enum IndicatorLibraryState
    {
        New = 0,
        Pending,
        Active,
        Removed,
        Upgraded,
        Failed,
        Missing,
    }
}
