/*
 * Names one library and its version as held on an indicator.
 */
namespace RalvoRix.Dto
{
    public class LibraryOnIndicatorDto
    {
        public string LibraryId { get; set; }
        public int LibraryVersion { get; set; }
    }
}
