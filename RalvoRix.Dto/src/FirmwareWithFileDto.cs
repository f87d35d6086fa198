/*
 * Adds the file name and the file's bytes as Base64 text, so binary content can be sent inside
 * JSON.
 */
namespace RalvoRix.Dto
{
    public class FirmwareWithFileDto : FirmwareDto
    {
        public string FileName { get; set; }
        public string FileBytesAsBase64 { get; set; }
    }
}
