/*
 * Three storage values, all plain strings, reached through DeviceInfoDto.Storage.
 */
namespace RalvoRix.Dto
{
    public class DeviceInfoStorageDto
    {
        public string Data { get; set; }
        public string System { get; set; }
        public string Conf { get; set; }
    }
}
