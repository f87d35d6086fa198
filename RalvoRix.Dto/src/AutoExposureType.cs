/*
 * Auto-exposure modes. Off is zero, so an unset value means Off.
 */
namespace RalvoRix.Dto
{
    public enum AutoExposureType
    {
        Off = 0,
        Standard,
        Extended
    }
}
