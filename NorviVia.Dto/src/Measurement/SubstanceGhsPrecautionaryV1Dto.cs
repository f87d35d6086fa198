using Newtonsoft.Json;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Represents the precautionary statement of a substance.
    /// </summary>
    public class SubstanceGhsPrecautionaryV1Dto
    {
        /// <summary>
        /// Full text of P-statement (translated to selected language).
        /// </summary>
        public string Statement { get; set; }

        /// <summary>
        /// Code of the P-statement. The N in P3NN is the category. If N = 0
        /// then it is a general statement.
        /// </summary>
        public string Code { get; set; }
    }
}
