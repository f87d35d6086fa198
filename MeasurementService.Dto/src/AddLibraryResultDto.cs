/*
 * Identifies a library by its id and integer version, as returned after adding one.
 */
namespace MeasurementService.Dto
{
    public class AddLibraryResultDto
    {
        public string Id { get; set; }
        public int Version { get; set; }
    }
}
