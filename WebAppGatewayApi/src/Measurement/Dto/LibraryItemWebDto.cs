/*
 * Web form of a library item, mapped by name in both directions with the service's LibraryItemDto.
 * Its MeasurementData goes through the MeasurementDataWebDto maps.
 */
using MeasurementService.Dto;
using Newtonsoft.Json;
using WebAppGatewayApi.Converters;

namespace WebAppGatewayApi.Measurement.Dto
{
    public class LibraryItemWebDto
    {
        public string Id { get; set; }
        public string LibraryId { get; set; }
        public int LibraryVersion { get; set; }
        public MeasurementDataWebDto MeasurementData { get; set; }
        public SubstanceDataDto SubstanceData { get; set; }
        public string Tag { get; set; }
        public bool IsLicensed { get; set; }
    }
}
