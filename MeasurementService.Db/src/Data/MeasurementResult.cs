using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DorriNo.Common.Db;

namespace MeasurementService.Db.Data
{
    /// <summary>
    /// The result of a measurement version; its key (MeasurementId, MeasurementVersion) is also
    /// the foreign key to the measurement. LibraryIdList and ScreenType are stored in columns of
    /// their own name (see MeasurementDbContext).
    /// </summary>
    public class MeasurementResult
    {
        [Key]
        [Column(Order = 0)]
        [ForeignKey("Measurement")]
        public string MeasurementId { get; set; }

        [Key]
        [Column(Order = 1)]
        [ForeignKey("Measurement")]
        public int MeasurementVersion { get; set; }

        public virtual Measurement Measurement { get; set; }

        public int IdRangeMin { get; set; }

        public int IdRangeMax { get; set; }

        public PersistableStringCollection LibraryIdList { get; set; }

        public ResultId StatusId { get; set; }

        public string StatusText { get; set; }

        public ResultShift StatusShift { get; set; }

        public virtual ICollection<MeasurementResultMatch> ResultMatches { get; set; }

        public int? ResultSelectedSolution { get; set; }

        public string LocalLibraryId { get; set; }

        public string LocalLibraryTitle { get; set; }

        public double? ScreenPassLimit { get; set; }

        public PersistableStringCollection ScreenType { get; set; }

        public virtual Spectrum ScreenMixturesSpectrum { get; set; }

        public bool IsMixture { get; set; }

        /// <summary>
        /// A list of scalars, which Entity Framework does not map: not stored.
        /// </summary>
        public List<int> IdentifyScore { get; set; }

        public double? IdentifySingleCompoundLimit { get; set; }

        public double? IdentifyMixtureCompoundLimit { get; set; }

        public double? VerifyTarget { get; set; }

        public virtual Calibrate Calibrate { get; set; }

        public int ErrorCode { get; set; }

        public string SoftwareRelease { get; set; }
    }
}
