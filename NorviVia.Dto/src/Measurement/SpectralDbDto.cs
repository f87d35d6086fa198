using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Represents the spectral db dto in the API.
    /// </summary>
    public class SpectralDbDto : BaseDbDto
    {
        /// <summary>
        /// List of measured spectra.
        /// </summary>
        public IList<MeasurementV1Dto>              DbRecords      { get; set; }

        /// <summary>
        /// Default language of spectra.
        /// </summary>
        public string                               DbDefaultLanguage    { get; set; }

        /// <summary>
        /// Languages in the database.
        /// </summary>
        public IList<string>                        DbLanguages       { get; set; }
    }
}
