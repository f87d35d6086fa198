/*
 * Pairs a path string with raw content bytes; both properties are freely settable.
 */
namespace BlobRepositoryService.Dto
{
    public class BlobDto
    {
        public string Path { get; set; }
        public byte[] Bytes { get; set; }
    }
}
