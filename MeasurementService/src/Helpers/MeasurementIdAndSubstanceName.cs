/*
 * Pairs a measurement id with an optional substance name, which defaults to null when omitted.
 */
namespace MeasurementService.Helpers
{
    public class MeasurementIdAndSubstanceName
    {
        public MeasurementIdAndSubstanceName(string measurementId, string substanceName = null)
        {
            MeasurementId = measurementId;
            SubstanceName = substanceName;
        }
        public string MeasurementId { get; set; }
        public string SubstanceName { get; set; }
    }
}
