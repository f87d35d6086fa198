/*
 * Pairs a numeric id with a file path string.
 */
namespace RalvoRix.Dto
{
    public class FileDto
    {
        public int Id { get; set; }
        public string Path { get; set; }
    }
}
