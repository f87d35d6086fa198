using DorriNo.Common;
using DorriNo.Common.Db;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MeasurementService.Db.Data
{
    public class SubstanceGhsPrecautionary
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// The precautionary statement.
        /// </summary>
        public string Statement { get; set; }

        /// <summary>
        /// Unique classifier.
        /// </summary>
        public string Code { get; set; }
    }

    /// <summary>
    /// Its key is also the foreign key to its SubstanceLanguageSpecificData, so there is at most
    /// one GHS row per language entry, and it cannot exist without one.
    /// </summary>
    public class SubstanceGhsData
    {
        [Key]
        [ForeignKey("SubstanceLanguageSpecificData")]
        public int SubstanceLanguageSpecificDataId { get; set; }

        /// <summary>
        /// This is the back-reference to the owner, which holds this object as GhsData. It is
        /// excluded from comparison.
        /// </summary>
        [IgnoreCompare]
        public virtual SubstanceLanguageSpecificData SubstanceLanguageSpecificData { get; set; }

        /// <summary>
        /// The version of the GHS regulation that is implemented in this object.
        /// </summary>
        public string GhsVersion { get; set; }

        /// <summary>
        /// A graphical signal, e.g. danger, warning, none.
        /// </summary>
        public string GhsSignalWord { get; set; }

        /// <summary>
        /// A list of assigned classes within the GHS regulation.
        /// </summary>
        public List<SubstanceGhsClassification> GhsClassification { get; set; }

        /// <summary>
        /// A list of precautionary statements for safe handling.
        /// </summary>
        public List<SubstanceGhsPrecautionary> GhsPrecautionary { get; set; }

        /// <summary>
        /// Properties 1 to 16 follow the numbered sections of a safety-data sheet. The leading
        /// underscore is needed because identifiers cannot start with a digit. The names are also
        /// column names.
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

    /// <summary>
    /// Uses the same shared-key pattern as SubstanceGhsData: one custom row per language entry.
    /// </summary>
    public class SubstanceCustomData
    {
        [Key]
        [ForeignKey("SubstanceLanguageSpecificData")]
        public int SubstanceLanguageSpecificDataId { get; set; }

        /// <summary>
        /// This is the back-reference to the owner, which holds this object as CustomData. It is
        /// excluded from comparison.
        /// </summary>
        [IgnoreCompare]
        public virtual SubstanceLanguageSpecificData SubstanceLanguageSpecificData { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// One row per language of a substance. Libraries and library items reach it through join
    /// tables defined in MeasurementDbContext.
    /// </summary>
    public class SubstanceLanguageSpecificData
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// The language of the data.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// The name of the substance.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A list of synonyms.
        /// </summary>
        public PersistableStringCollection SynonymList { get; set; }

        /// <summary>
        /// Any additional notes for the library item.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// A list of additional URI references to sources of information if both Ghs and Custom data are missing.
        /// </summary>
        public PersistableStringCollection ReferenceUriList { get; set; }

        /// <summary>
        /// Not virtual, so it is never lazy-loaded; it stays null unless included in the query.
        /// Null also means no custom row exists.
        /// </summary>
        public SubstanceCustomData CustomData { get; set; }

        /// <summary>
        /// Not virtual; it must be included explicitly. Null means no GHS row exists.
        /// </summary>
        public SubstanceGhsData GhsData { get; set; }
        
    }

    /// <summary>
    /// DataTypes names which of the GHS or custom data kinds exist for the item.
    /// </summary>
    public class SubstanceData
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// The list of CAS identifiers.
        /// </summary>
        public PersistableStringCollection CasList { get; set; }

        /// <summary>
        /// A list of data types existing in this library item
        /// </summary>
        public PersistableSubstanceDataTypeCollection DataTypes { get; set; }

        /// <summary>
        /// The type of regulatory data, if any, according to a combination of standard
        /// and regulation.
        /// </summary>
        public int RegulatoryType { get; set; }

    }

    /// <summary>
    /// Signal ranges from 0 to 2; SignalWord is its text form.
    /// </summary>
    public class SubstanceGhsClassification
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Short name of the hazard class, e.g. "Skin Corr.", "Acute Tox.".
        /// </summary>
        public string ClassId { get; set; }

        /// <summary>
        /// The hazardous category e.g. "1A", "1B", "Cat. 3".
        /// </summary>
        public string CategoryId { get; set; }

        /// <summary>
        /// If applicable, file name of the pictogram, e.g. "GHS05".
        /// </summary>
        public string Pictogram { get; set; }

        /// <summary>
        /// The degree of severity of the hazard, describing the consequences of a realised hazard.
        /// No pictogram should use a graphic.
        /// 1: Danger, 2: Warning.
        /// </summary>
        /// <value>0 to 2</value>
        public int Signal { get; set; }

        /// <summary>
        /// A verbal form of the signal.
        /// </summary>
        public string SignalWord { get; set; }
        
        /// <summary>
        /// The descriptive hazard statement associated with the classification.
        /// </summary>
        public string Statement { get; set; }

        /// <summary>
        /// Unique identifier, e.g. "H225".
        /// </summary>
        public string Code { get; set; }
    }
}
