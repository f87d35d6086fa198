using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// Represents a command that should be executed on the indicator.
    /// </summary>
    public class IndicatorCommandV1Dto
    {
        /// <summary>
        /// The identifier of the command.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The command type.
        /// </summary>
        public IndicatorCommandTypeV1 Type { get; set; }

        /// <summary>
        /// List of identifiers that depends on the command type.
        /// </summary>
        public IList<string> IdList { get; set; }
    }
}
