using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Represents measurement data of measurements.
    /// </summary>
    public class AddMeasurementsV1Dto
    {
        /// <summary>
        /// List of measurements.
        /// </summary>
        public IList<AddMeasurementV1Dto>         Measurements             { get; set; }
    }
}
