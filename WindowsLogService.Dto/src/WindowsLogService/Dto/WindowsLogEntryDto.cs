namespace WindowsLogService.Dto
{
    /// <summary>
    /// One log entry from the winlogs list endpoint; EventTime stays a string, so any date parsing
    /// falls to callers.
    /// </summary>
    public class WindowsLogEntryDto
    {
        /// <summary>
        /// Gets or sets the entry id of the entry.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the account name for the entry.
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// Gets or sets the event type of the entry.
        /// </summary>
        public string EventType { get; set; }

        /// <summary>
        /// Gets or sets the time of the event.
        /// </summary>
        public string EventTime { get; set; }

        public string DomainName { get; set; }
    }
}
