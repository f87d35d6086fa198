using System.Collections.Generic;

namespace MeasurementService.Models
{
    /// <summary>
    /// The JSON blob a spectrum's data is stored as, under its SpectrumDataId.
    /// </summary>
    public class SpectrumDataDto
    {
        public string[] JCampData { get; set; }
        public string PeakAmplitudes { get; set; }
        public string PeakPositions { get; set; }
    }

    public class SensorSpectrumDataDto : SpectrumDataDto
    {
        public List<string[]> RawJCampData { get; set; }
    }
}
