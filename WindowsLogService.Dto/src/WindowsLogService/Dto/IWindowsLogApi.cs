namespace WindowsLogService.Dto
{
    using System.Threading.Tasks;
    using RestEase;

    /// <summary>
    /// Rest API for the Log Entry Service.
    /// </summary>
    public interface IWindowsLogApi
    {
        /// <summary>
        /// Retrieves a list of the log entries on the device.
        /// </summary>
        [Get("/api/winlogs/list")]
        Task<WindowsLogEntryListDto> Get();
    }
}
