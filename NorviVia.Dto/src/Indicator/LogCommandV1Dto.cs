using Newtonsoft.Json;

namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// Represents a command to upload an indicator log file.
    /// </summary>
    public class LogCommandV1Dto : IndicatorCommandV1Dto
    {
        /// <summary>
        /// The id of the file to upload.
        /// </summary>
        public string FileId    { get; set; }

        /// <summary>
        /// The position of the log to upload.
        /// </summary>
        public int Position     { get; set; }
    }
}
