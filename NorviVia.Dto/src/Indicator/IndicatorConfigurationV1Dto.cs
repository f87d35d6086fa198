using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// Represents a configuration of an indicator.
    /// </summary>
    public class IndicatorConfigurationV1Dto
    {
        /// <summary>
        /// The settings of the indicator.
        /// </summary>
        public SettingsV1Dto settings { get; set; }

        /// <summary>
        /// List of local indicator users.
        /// </summary>
        public List<IndicatorUserV1Dto> users { get; set; }
    }

    /// <summary>
    /// Represents a configuration of an indicator and the device information.
    /// </summary>
    public class IndicatorConfigurationWithDeviceInfoV1Dto : IndicatorConfigurationV1Dto
    {
        /// <summary>
        /// The identifier of the indicator.
        /// </summary>
        public string indicatorId { get; set; }

        /// <summary>
        /// Timestamp when the configuration was created.
        /// </summary>
        public DateTime timestamp { get; set; }

        /// <summary>
        /// Various information about the indicator.
        /// </summary>
        public DeviceInfoV1Dto deviceInfo { get; set; }
    }
}
