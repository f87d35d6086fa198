using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DorriNo.Common.Db;

namespace MeasurementService.Db.Data
{
    /// <summary>
    /// An entry of a library version, keyed by (Id, LibraryId, LibraryVersion); the last two are
    /// also the foreign key to its library.
    /// </summary>
    public class LibraryItem : BaseModel
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string Id { get; set; }

        [Key]
        [Column(Order = 1)]
        [ForeignKey("Library")]
        public string LibraryId { get; set; }

        [Key]
        [Column(Order = 2)]
        [ForeignKey("Library")]
        public int LibraryVersion { get; set; }

        public virtual Library Library { get; set; }

        public virtual MeasurementData MeasurementData { get; set; }

        public virtual SubstanceData SubstanceData { get; set; }

        public virtual ICollection<SubstanceLanguageSpecificData> SubstanceLanguageSpecificData { get; set; }

        public virtual ICollection<Category> Categories { get; set; }

        public string Tag { get; set; }

        public LibraryItemState State { get; set; }

        public bool IsLicensed { get; set; }
    }
}
