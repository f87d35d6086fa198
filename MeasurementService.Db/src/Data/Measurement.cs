/*
 * Stored measurement entity whose primary key is the pair of a string Id and an int Version, so
 * one Id can have several rows, one for each version.
 */
using DorriNo.Common.Db;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MeasurementService.Db.Data
{
    public class Measurement : BaseModel
    {
        /// <summary>
        /// Column order 0 puts Id first in the composite key, and the database does not generate
        /// it, so Id must be set before saving.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string Id { get; set; }

        [Key]
        [Column(Order = 1)]
        public int Version { get; set; }

        public virtual MeasurementData MeasurementData { get; set; }

        public virtual MeasurementResult Result { get; set; }

        public string Tag { get; set; }

        public MeasurementState State { get; set; }

        /// <summary>
        /// Used only for reference, it is also contained inside the result object.
        /// </summary>
        public virtual LibraryItem DefaultMatchLibraryItem { get; set; }
    }
}
