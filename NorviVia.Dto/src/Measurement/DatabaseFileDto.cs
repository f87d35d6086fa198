using Newtonsoft.Json;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Contains the spectral db and action info db.
    /// </summary>
    public class DatabaseFileDto
    {
        /// <summary>
        /// Measurement database.
        /// </summary>
        public SpectralDbDto SpectralDb { get; set; }

        /// <summary>
        /// Substance Information database.
        /// </summary>
        public ActionInfoDbDto ActionInfoDb { get; set; }
    }
}
