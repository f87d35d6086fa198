using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DorriNo.Common.Db;

namespace MeasurementService.Db.Data
{
    /// <summary>
    /// A version of a library, keyed by (Id, Version). Navigations are virtual because the
    /// services read them lazily (e.g. Data, LibraryItems after Get).
    /// </summary>
    public class Library : BaseModel
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string Id { get; set; }

        [Key]
        [Column(Order = 1)]
        public int Version { get; set; }

        public LibraryState State { get; set; }

        /// <summary>
        /// User name holding the draft, or null.
        /// </summary>
        public string CheckedOutTo { get; set; }

        public virtual LibraryData Data { get; set; }

        public virtual ICollection<LibraryLanguageSpecificData> LanguageSpecificData { get; set; }

        public virtual ICollection<LibraryItem> LibraryItems { get; set; }
    }
}
