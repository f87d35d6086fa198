/*
 * One flat search hit for a library item. It holds library name, id and version as plain fields,
 * and a single Cas string rather than a list.
 */
namespace MeasurementService.Dto
{
    public class LibrarySearchItemDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Library { get; set; }
        public string Cas { get; set; }
        public string Class { get; set; }
        public string Tag { get; set; }
        public string LibraryId { get; set; }
        public int LibraryVersion { get; set; }
    }
}
