namespace WindowsLogService.Dto
{
    using System.Collections.Generic;

    /// <summary>
    /// Body returned by IWindowsLogApi.Get; WindowsLogEntries is null unless set.
    /// </summary>
    public class WindowsLogEntryListDto
    {
        /// <summary>
        /// Gets or sets a list of entries. 
        /// </summary>
        public IList<WindowsLogEntryDto> WindowsLogEntries { get; set; }
    }
}
