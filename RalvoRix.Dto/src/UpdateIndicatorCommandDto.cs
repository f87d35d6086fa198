/*
 * A command update. A null Status means no new status was given.
 */
namespace RalvoRix.Dto
{
    public class UpdateIndicatorCommandDto
    {
        public IndicatorCommandStatus? Status { get; set; }
        public string DebugInfo { get; set; }
    }
}
