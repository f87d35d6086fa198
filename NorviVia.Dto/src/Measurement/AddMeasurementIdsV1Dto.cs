using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Represents the data of a measurement.
    /// </summary>
    public class AddMeasurementIdsV1Dto
    {
        /// <summary>
        /// List of identifiers of measurements to be added. Identifiers that already exist on the server will be
        /// ignored. Example: ["b10a8db164e0754105b7a99be72e3fe5", "a10a8db164e0754105b7a99be72e3fe6"].
        /// </summary>
        public IEnumerable<string>  MeasurementIds      { get; set; }

        /// <summary>
        /// The identifier of the indicator that performed the measurement.
        /// </summary>
        public string               IndicatorId         { get; set; }
    }
}
