using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using DorriNo.Common;
using MeasurementService.Dto;
using Newtonsoft.Json;

namespace MeasurementService.Db.Data
{
    /// <summary>
    /// Value equality over every mapped field, including Id and the three spectra, so two rows with
    /// identical readings but different Ids are not equal.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1036:OverrideMethodsOnComparableTypes", Justification = "Intended design.")]
    public class MeasurementData : IEquatable<MeasurementData>
    {
        /// <summary>
        /// An empty (unset) measurement data.
        /// </summary>
        public static readonly MeasurementData Empty = new MeasurementData();

	    /// <summary>
	    /// True only when every compared field still holds its default: Id 0, nullables and strings
	    /// null, enums 0, Time default. Any assigned value, including an Id from the database,
	    /// makes this false.
	    /// </summary>
	    public bool IsEmpty()
	    {
		    return Equals(Empty);
	    }

        /// <summary>
        /// Id of the measurement data.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// Session number (multiple spectra have the same session number).
        /// </summary>
        public int? SessionNo { get; set; }

        /// <summary>
        /// The measurement type that was active when performing the measurement.
        /// </summary>
        public MeasurementType MeasurementType { get; set; }

        /// <summary>
        /// This measurement's background spectrum.
        /// </summary>
        [IgnoreCompare]
        public virtual Spectrum Background { get; set; }

        /// <summary>
        /// This measurement's foreground spectrum.
        /// </summary>
        [IgnoreCompare]
        public virtual Spectrum Foreground { get; set; }

        /// <summary>
        /// This measurement's processed spectrum.
        /// </summary>
        [IgnoreCompare]
        public virtual Spectrum ProcessedSpectrum { get; set; }

        /// <summary>
        /// Device Id this spectrum was acquired with.
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Serial number (if any) of device this spectrum was acquired with.
        /// </summary>
        public string DeviceSerialNumber { get; set; }

        /// <summary>
        /// Temperature inside the instrument in Celsius.
        /// </summary>
        public double? CTemp { get; set; }

        /// <summary>
        /// Calibrated instrument resolution at 1000 wavenumbers in cm-1 units.
        /// </summary>
        public double? Cm1Resolution { get; set; }

        /// <summary>
        /// Geolocation of the measurement.
        /// </summary>
        public string Geolocation { get; set; }

        /// <summary>
        /// Pressure inside the instrument in KPa.
        /// </summary>
        public double? KpaPressure { get; set; }

        /// <summary>
        /// Center wavelength of the used laser.
        /// </summary>
        public double? LaserWavelength { get; set; }

        /// <summary>
        /// Location of the measurement.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Power of the laser in mW.
        /// </summary>
        public double? MwLaserPower { get; set; }

        /// <summary>
        /// Calibrated instrument resolution in nm.
        /// </summary>
        public double? NmResolution { get; set; }

        /// <summary>
        /// Number of scans taken for this spectrum.
        /// </summary>
        public int? NoScans { get; set; }

        /// <summary>
        /// Exposure mode if spectrum was taken interactively with a handheld instrument.
        /// </summary>
        public ExposureMode ExposureMode { get; set; }

        /// <summary>
        /// Relative humidity measured inside instrument.
        /// </summary>
        public double? RHumidity { get; set; }

        /// <summary>
        /// Person that made the measurement.
        /// </summary>
        public string Spectroscopist { get; set; }

        /// <summary>
        /// Time when spectrum was measured.
        /// </summary>
        public DateTimeOffset Time { get; set; }

        /// <summary>
        /// Total time in seconds it took to acquire the spectrum (that could have been achieved
        /// with many short exposures added together).
        /// </summary>
        public double? TotScanTime { get; set; }

        /// <summary>
        /// JSON-serialized NIST polynomials of wavelength calibration.
        /// </summary>
        public string NistPolynomial { get; set; }

        /// <summary>
        /// JSON-serialized Xnm polynomials of wavelength calibration.
        /// </summary>
        public string XnmPolynomial { get; set; }

        /// <summary>
        /// Aggregation state of the substance.
        /// </summary>
        public AggregationState AggregationState { get; set; }

        /// <summary>
        /// The notes.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Nullable doubles use Equals rather than ==, so two nulls are equal, null never equals a
        /// value, and NaN equals NaN. Strings compare ordinally and case-sensitively. Time compares
        /// the UTC instant, so the same moment with different offsets is equal.
        /// </summary>
        public bool Equals(MeasurementData other)
        {
            // ReferenceEquals rather than == is required here; == is overloaded below and would
            // call back into Equals.
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // Same instance short-circuits the field-by-field comparison.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return (
                    Id == other.Id &&
                    SessionNo == other.SessionNo &&
                    MeasurementType == other.MeasurementType &&
                    Equals(Background, other.Background) &&
                    Equals(Foreground, other.Foreground) &&
                    Equals(ProcessedSpectrum, other.ProcessedSpectrum) &&
                    string.Equals(DeviceId, other.DeviceId) &&
                    string.Equals(DeviceSerialNumber, other.DeviceSerialNumber) &&
                    CTemp.Equals(other.CTemp) &&
                    Cm1Resolution.Equals(other.Cm1Resolution) &&
                    string.Equals(Geolocation, other.Geolocation) &&
                    KpaPressure.Equals(other.KpaPressure) &&
                    LaserWavelength.Equals(other.LaserWavelength) &&
                    string.Equals(Location, other.Location) &&
                    MwLaserPower.Equals(other.MwLaserPower) &&
                    NmResolution.Equals(other.NmResolution) &&
                    NoScans == other.NoScans &&
                    ExposureMode == other.ExposureMode &&
                    RHumidity.Equals(other.RHumidity) &&
                    string.Equals(Spectroscopist, other.Spectroscopist) &&
                    Time.Equals(other.Time) &&
                    TotScanTime.Equals(other.TotScanTime) &&
                    string.Equals(NistPolynomial, other.NistPolynomial) &&
                    string.Equals(XnmPolynomial, other.XnmPolynomial) &&
                    AggregationState == other.AggregationState &&
                    string.Equals(Notes, other.Notes)
                   );
        }

        /// <summary>
        /// Requires an exact runtime type match, so a derived instance never equals a base instance
        /// with the same fields, which keeps Equals symmetric.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The cast cannot fail because the types were just checked to be identical.
            return obj.GetType() == this.GetType() && Equals((MeasurementData) obj);
        }

        /// <summary>
        /// Hashes exactly the fields that Equals compares, so equal objects hash alike. All fields
        /// are settable, so changing one after the object is put in a hash-based collection makes
        /// it unfindable there.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiply by 397 wrap on overflow instead of throwing when
            // arithmetic checking is enabled.
            unchecked
            {
                // Example: Id 1 with SessionNo null gives (1 * 397) ^ 0 = 397, because a null
                // Nullable hashes to 0.
                var hashCode = Id;
                hashCode = (hashCode * 397) ^ SessionNo.GetHashCode();
                hashCode = (hashCode * 397) ^ MeasurementType.GetHashCode();
                hashCode = (hashCode * 397) ^ (Background != null ? Background.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Foreground != null ? Foreground.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ProcessedSpectrum != null ? ProcessedSpectrum.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (DeviceId != null ? DeviceId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (DeviceSerialNumber != null ? DeviceSerialNumber.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ CTemp.GetHashCode();
                hashCode = (hashCode * 397) ^ Cm1Resolution.GetHashCode();
                hashCode = (hashCode * 397) ^ (Geolocation != null ? Geolocation.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ KpaPressure.GetHashCode();
                hashCode = (hashCode * 397) ^ LaserWavelength.GetHashCode();
                hashCode = (hashCode * 397) ^ (Location != null ? Location.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ MwLaserPower.GetHashCode();
                hashCode = (hashCode * 397) ^ NmResolution.GetHashCode();
                hashCode = (hashCode * 397) ^ NoScans.GetHashCode();
                hashCode = (hashCode * 397) ^ ExposureMode.GetHashCode();
                hashCode = (hashCode * 397) ^ RHumidity.GetHashCode();
                hashCode = (hashCode * 397) ^ (Spectroscopist != null ? Spectroscopist.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Time.GetHashCode();
                hashCode = (hashCode * 397) ^ TotScanTime.GetHashCode();
                hashCode = (hashCode * 397) ^ (NistPolynomial != null ? NistPolynomial.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (XnmPolynomial != null ? XnmPolynomial.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ AggregationState.GetHashCode();
                hashCode = (hashCode * 397) ^ (Notes != null ? Notes.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// This calls the static object.Equals, so two nulls are equal and a single null is not
        /// equal, without throwing. Otherwise the virtual Equals(object) above is used.
        /// </summary>
        public static bool operator ==(MeasurementData left, MeasurementData right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Always the exact negation of ==.
        /// </summary>
        public static bool operator !=(MeasurementData left, MeasurementData right)
        {
            return !Equals(left, right);
        }
    }
}
