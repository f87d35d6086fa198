/*
 * Substance information for library items. SubstanceDataDto holds names, CasList, synonyms and
 * notes, plus a GHS hazard data block and a free-form custom content block, with DataTypes listing
 * information types. SubstanceGhsDataDto nests classification and precautionary lists and sixteen
 * numbered text sections.
 */
using System.Collections.Generic;

namespace MeasurementService.Dto
{
    /// <summary>
    /// Ghs is 1 and Custom is 2 here, while SubstanceDataType numbers Ghs 0 and Custom 1, so the
    /// two enums' integer values do not line up for the same name.
    /// </summary>
    public enum SubstanceInformationType
    {
        Unknown = 0,
        Ghs = 1,
        Custom = 2
    }

    public class SubstanceDataDto
    {
        public IList<SubstanceInformationType> DataTypes { get; set; }
        public string Language { get; set; }
        public List<string> CasList { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Any type of note, markdown enabled
        /// </summary>
        public string Notes { get; set; }
        public List<string> ReferenceUriList { get; set; }
        public int RegulatoryType { get; set; }
        public List<string> SynonymList { get; set; }
        public SubstanceGhsDataDto GhsData { get; set; }
        public SubstanceCustomDataDto CustomData { get; set; }
    }

    public class SubstanceGhsPrecautionaryDto
    {
        public string Statement { get; set; }
        public string Code { get; set; }
    }

    public class SubstanceGhsDataDto
    {
        public string GhsVersion { get; set; }
        public string GhsSignalWord { get; set; }
        public List<SubstanceGhsClassificationDto> GhsClassification { get; set; }
        public List<SubstanceGhsPrecautionaryDto> GhsPrecautionary { get; set; }
        /// <summary>
        /// A leading underscore is needed because a C# identifier cannot start with a digit; the
        /// sections run from _1_ through _16_.
        /// </summary>
        public string _1_Identification { get; set; }
        public string _2_Hazards { get; set; }
        public string _3_Composition { get; set; }
        public string _4_First_Aid { get; set; }
        public string _5_Fire_Fighting { get; set; }
        public string _6_Release { get; set; }
        public string _7_Handling { get; set; }
        public string _8_ExposureCtrl { get; set; }
        public string _9_Properties { get; set; }
        public string _10_Stability { get; set; }
        public string _11_Toxicological { get; set; }
        public string _12_Ecological { get; set; }
        public string _13_Disposal { get; set; }
        public string _14_Transport { get; set; }
        public string _15_Regulatory { get; set; }
        public string _16_Other { get; set; }
    }

    public class SubstanceGhsClassificationDto
    {
        public string ClassId { get; set; }
        public string CategoryId { get; set; }
        public string Pictogram { get; set; }
        /// <summary>
        /// Signal is an int and SignalWord is a string; SubstanceGhsDataDto also has its own
        /// GhsSignalWord.
        /// </summary>
        public int Signal { get; set; }
        public string SignalWord { get; set; }
        /// <summary>
        /// E.g. Hazard statement
        /// </summary>
        public string Statement { get; set; }
        /// <summary>
        /// E.g. Hazard statement code
        /// </summary>
        public string Code { get; set; }
    }

    public class SubstanceCustomDataDto
    {
        public string Content { get; set; }
    }
}
