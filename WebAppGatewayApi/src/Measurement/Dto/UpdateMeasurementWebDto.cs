/*
 * Update request carrying new measurement data, a tag and the default match library item id,
 * mapped by name to UpdateMeasurementDto.
 */
namespace WebAppGatewayApi.Measurement.Dto
{
    public class UpdateMeasurementWebDto
    {
        public MeasurementDataWebDto MeasurementData { get; set; }
        public string Tag { get; set; }
        public string DefaultMatchLibraryItemId { get; set; }
    }
}
