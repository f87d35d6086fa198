using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// Represents a chunk of log file data.
    /// </summary>
    public class NewLogV1Dto
    {
        /// <summary>
        /// The identifier of the log file.
        /// </summary>
        [Required]
        public string FileId { get; set; }

        /// <summary>
        /// Start position of the chunk in the log file if sequence number is 1.
        /// Otherwise this parameter is the previous position plus the length of the data rows.
        /// </summary>
        [Required]
        public int Position { get; set; }

        /// <summary>
        /// A chunk of the log file.
        /// </summary>
        [Required]
        public List<string> Log { get; set; }
    }
}
