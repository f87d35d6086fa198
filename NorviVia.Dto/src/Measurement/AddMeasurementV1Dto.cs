using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Represents the data of a measurement.
    /// </summary>
    public class AddMeasurementV1Dto
    {
        /// <summary>
        /// Represents the data of a measurement.
        /// </summary>
        [Required]
        public MeasurementV1Dto ResultEntry { get; set; }

        /// <summary>
        /// List of substance informations corresponding to the substances in the mesurement entry.
        /// </summary>
        [Required]
        public IEnumerable<SubstanceInformationRecordV1Dto> SubstanceInformations { get; set; }
    }
}
