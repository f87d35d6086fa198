/*
 * Measurement with id, version, tag and result, inheriting every acquisition field from
 * MeasurementDataWebDto.
 */
using WebAppGatewayApi.Measurement.Dto;

namespace WebAppGatewayApi.Measurement.Dto
{
    public class MeasurementWebDto : MeasurementDataWebDto
    {
        public string Id { get; set; }
        public int Version { get; set; }
        public string Tag { get; set; }
        public MeasurementResultWebDto Result { get; set; }
    }
}
