using System.Linq;
using Newtonsoft.Json;

namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// Represents information about the factory calibration of the indicator.
    /// </summary>
    public class IndicatorFactoryCalibrationV1Dto
    {
        /// <summary>
        /// Raw data as read from device.
        /// </summary>
        public string Data { get; set; }
    }
}
