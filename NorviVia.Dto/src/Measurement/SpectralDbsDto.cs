using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Represents one or more spectral database files that can be paired with an indicator.
    /// </summary>
    public class SpectralDbsDto
    {
        /// <summary>
        /// The ID of the indicator. If the server has not been paired with an indicator then empty string is
        /// specified.
        /// </summary>
        public string                   IndicatorId         { get; set; }

        /// <summary>
        /// List of spectral databases.
        /// </summary>
        public IEnumerable<SpectralDbDto>  SpectralDbs         { get; set; }
    }
}
