using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Represents the common properties of a database in the API.
    /// </summary>
    public class BaseDbDto
    {
        /// <summary>
        /// ID of the database.
        /// </summary>
        public string               DbId                { get; set; }

        /// <summary>
        /// Number of entries.
        /// </summary>
        public int                  DbNoEntries         { get; set; }

        /// <summary>
        /// Structure version.
        /// </summary>
        public int                  DbStructVersion     { get; set; }

        /// <summary>
        /// Type of db: CTS = 1.
        /// </summary>
        public int                  DbType              { get; set; }

        /// <summary>
        /// Version of the database.
        /// </summary>
        public int                  DbVersion           { get; set; }

        /// <summary>
        /// Title of the database.
        /// </summary>
        public string               DbTitle             { get; set; }

        /// <summary>
        /// Description of the database.
        /// </summary>
        public string               DbDescription       { get; set; }

        /// <summary>
        /// List of config IDs. Empty for all indicators.
        /// </summary>
        public string               DbConfigIdList      { get; set; }

        /// <summary>
        /// Encoding of entries in db.
        /// </summary>
        public string               DbEncoding          { get; set; }
    }
}
