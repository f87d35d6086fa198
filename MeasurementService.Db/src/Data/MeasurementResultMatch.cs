using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MeasurementService.Db.Data
{
    /// <summary>
    /// A library item matched by a measurement result, with its score.
    /// </summary>
    public class MeasurementResultMatch
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public virtual LibraryItem LibraryItem { get; set; }

        public int? Score { get; set; }

        public double? MixtureCoefficient { get; set; }
    }
}
