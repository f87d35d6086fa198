/*
 * Adds an indicator count to the library record it inherits.
 */
namespace RalvoRix.Dto
{
    public class IndicatorLibraryWithIndicatorCountDto : IndicatorLibraryDto
    {
        public int IndicatorCount { get; set; }
    }
}
