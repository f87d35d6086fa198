using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using NorviVia.Dto.Measurement;

namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// Represents the request to update a command.
    /// </summary>
    public class UpdateIndicatorCommandV1Dto
    {
        /// <summary>
        /// The new status of the command.
        /// </summary>
        [Required]
        public IndicatorCommandStatusV1? Status { get; set; }

        /// <summary>
        /// Optional debug information.
        /// </summary>
        public string DebugInfo { get; set; }
    }
}
