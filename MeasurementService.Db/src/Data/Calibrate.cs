/*
 * Stores one row per calibrating measurement result. Each row holds the decision and the target,
 * plus the laser wavelength, reference peaks and score of both the current and the new
 * calibration.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MeasurementService.Db.Data
{
    /// <summary>
    /// Calibration outcome of a Calibrate measurement; keyed by its result's key.
    /// </summary>
    public class Calibrate
    {
        /// <summary>
        /// MeasurementId and MeasurementVersion together form the key, in this order. They are also
        /// the foreign key to MeasurementResult, so each result has at most one Calibrate row, and
        /// a row cannot exist without its result.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [ForeignKey("MeasurementResult")]
        public string MeasurementId { get; set; }

        [Key]
        [Column(Order = 1)]
        [ForeignKey("MeasurementResult")]
        public int MeasurementVersion { get; set; }

        public virtual MeasurementResult MeasurementResult { get; set; }

        public CalibrateDecision CalibrateDecision { get; set; }

        public double CalibrationTarget { get; set; }

        public string CalibrateReferencePeaks { get; set; }

        public double CurrentCalibrationLaserWavelength { get; set; }

        public string CurrentCalibrationReferencePeaks { get; set; }

        public int CurrentCalibrationScore { get; set; }

        public double NewCalibrationLaserWavelength { get; set; }

        public string NewCalibrationReferencePeaks { get; set; }

        public int NewCalibrationScore { get; set; }
    }
}
