using System.CodeDom.Compiler;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Represents the action info db in the API.
    /// </summary>
    public class ActionInfoDbDto : BaseDbDto
    {
        /// <summary>
        /// List of substance information records.
        /// </summary>
        public IList<SubstanceInformationRecordV1Dto>   DbRecords       { get; set; }

        /// <summary>
        /// Language of the database.
        /// </summary>
        public string                                   DbLanguage      { get; set; }
    }
}
