using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorviVia.Dto.Measurement
{
    /// <summary>
    /// Represents a substance information entry.
    /// </summary>
    public class SubstanceInformationRecordV1Dto
    {
         /// <summary>
         /// List of indicator identifiers. Obsolete?
         /// </summary>
         public List<object> EntryConfigIdList { get; set; }

        /// <summary>
        /// Obsolete.
        /// </summary>
        public int EntryDataType { get; set; }

        /// <summary>
        /// Entry identifier.
        /// </summary>
        public string EntryId { get; set; }

        /// <summary>
        /// Left as 1.
        /// </summary>
        public int EntryVersion { get; set; }

        /// <summary>
        /// Language iso-code.
        /// </summary>
        public string EntryLanguage { get; set; }

         /// <summary>
         /// Structure version of this database entry.
         /// </summary>
         public int EntryStructVersion { get; set; }

        /// <summary>
        /// Basic compound information
        /// </summary>
        public BasicSubstanceInformationV1Dto EntrySubstanceBasicInfo { get; set; }

        /// <summary>
        /// Substance information.
        /// </summary>
        public SubstanceInformationV1Dto EntrySubstanceInfo { get; set; }

        /// <summary>
        /// Substance information types.
        /// </summary>
        public List<SubstanceInformationTypeV1>  EntrySubstanceInfoList { get; set; }
    }

    /// <summary>
    /// Represents entry substance information.
    /// </summary>
    public class SubstanceInformationV1Dto
    {
        /// <summary>
        /// Custom information about the substance.
        /// </summary>
        public string EntryCustomInfo { get; set; }

        /// <summary>
        /// GHS information.
        /// </summary>
        public SubstanceInformationGhsInfoV1Dto EntryGhsInfo { get; set; }

        /// <summary>
        /// NFPA information, currently undefined
        /// </summary>
        public object EntryNfpaInfo { get; set; }
    }

    /// <summary>
    /// Represents the basic information about a chemical compound.
    /// </summary>
    public class BasicSubstanceInformationV1Dto
    {
        /// <summary>
        /// List of CAS numbers.
        /// </summary>
        public List<string> EntryCasList { get; set; }
        
        /// <summary>
        /// Categories of the substance.
        /// </summary>
        public IList<string> EntryCategoryList { get; set; }
        
        /// <summary>
        /// The name of the substance.
        /// </summary>
        public string EntryName { get; set; }

        /// <summary>
        /// Notes.
        /// </summary>
        public string EntryNotes { get; set; }
       
        /// <summary>
        /// Reference URIs.
        /// </summary>
        public List<string> EntryReferenceUriList { get; set; }
        
        /// <summary>
        /// Regulatory type.
        /// </summary>
        public string EntryRegulatoryType { get; set; }

        /// <summary>
        /// Spectra associated with this substance.
        /// </summary>
        public List<string> EntrySpectraIdList { get; set; }
        
        /// <summary>
        /// Synonyms.
        /// </summary>
        public List<string> EntrySynonymList { get; set; }
    }

    /// <summary>
    /// GHS information section.
    /// </summary>
    public class SubstanceInformationGhsInfoV1Dto
    {
        /// <summary>
        /// GHS version.
        /// </summary>
        public string EntryGhsVersion { get; set; }

        /// <summary>
        /// GHS signal word, present or absent, corresponds to value in LOCAL_GHS_signalWord.
        /// </summary>
        public string EntryGhsSignalWord { get; set; }

        /// <summary>
        /// Array of SubstanceGhsInformation objects or empty list. 
        /// </summary>
        public List<SubstanceGhsClassificationV1Dto> EntryGhsClassification { get; set; }

        /// <summary>
        /// GHS sections, or empty GhsSections object.
        /// </summary>
        public SubstanceInformationGhsSectionsV1Dto EntryGhsSections { get; set; }
        
        /// <summary>
        /// Array of GHS P-statements, or the empty list.
        /// </summary>
        public List<SubstanceGhsPrecautionaryV1Dto> EntryGhsPrecautionary { get; set; }
    }

    /// <summary>
    /// GHS classification and labelling information.
    /// </summary>
    public class SubstanceGhsClassificationV1Dto
    {
        /// <summary>
        /// Hazard class.
        /// </summary>
        public string ClassId { get; set; }

        /// <summary>
        /// Additional hazard information.
        /// </summary>
        public string CategoryId { get; set; }

        /// <summary>
        /// Pictogram.
        /// </summary>
        public string Pictogram { get; set; }

        /// <summary>
        /// Signal
        /// </summary>
        public int Signal { get; set; }

        /// <summary>
        /// Signal word warning or danger or empty string if not corresponding.
        /// </summary>
        public string SignalWord { get; set; }

        /// <summary>
        /// Full text of H-statement (translated to selected language).
        /// </summary>
        public string Statement { get; set; }

        /// <summary>
        /// Code of the H-statement.
        /// </summary>
        public string Code { get; set; }
    }
    /// <summary>
    /// GHS section information.
    /// </summary>
    public class SubstanceInformationGhsSectionsV1Dto
    {
        //1 - Identification
        public string _1_Identification { get; set; }

        //2 - Hazards
        public string _2_Hazards { get; set; }

        //3 - Composition, Information on Ingredients
        public string _3_Composition { get; set; }

        //4 - First Aid Measures
        public string _4_First_Aid { get; set; }

        //5 - Fire Fighting Measures
        public string _5_Fire_Fighting { get; set; }

        //6 - Accidental Release Measure
        public string _6_Release { get; set; }

        //7 - Handling and Storage
        public string _7_Handling { get; set; }

        //8 - Exposure Controls, Personal Protection,  8 Exposure Prevention and Protection
        public string _8_ExposureCtrl { get; set; }

        //9 - Physical and Chemical Properties
        public string _9_Properties { get; set; }

        //10 - Stability and Reactivity
        public string _10_Stability { get; set; }

        //11 - Toxicological Information
        public string _11_Toxicological { get; set; }

        //12 - Ecological Information
        public string _12_Ecological { get; set; }

        //13 - Disposal Considerations
        public string _13_Disposal { get; set; }

        //14 - Transport Information
        public string _14_Transport { get; set; }

        //15 - Regulatory Information
        public string _15_Regulatory { get; set; }

        //16 - Other Information
        public string _16_Other { get; set; }
    }
}
