using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MeasurementService.Db.Data
{
    /// <summary>
    /// A spectrum's row; its data (JCAMP lines and peaks) is a blob in the blob repository.
    /// </summary>
    public class Spectrum
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public SpectrumType Type { get; set; }

        public bool IsLicensed { get; set; }

        public int? SignalStrength { get; set; }

        public int? Snr { get; set; }

        public int? FluorescenceStrength { get; set; }

        /// <summary>
        /// The blob path of the spectrum's data: its Id, so it is known once the row is saved
        /// (the callers upload the blobs after SaveChanges). Not a column.
        /// </summary>
        public string SpectrumDataId => Id.ToString();
    }
}
