/*
 * Result object that carries only a version number.
 */
namespace WebAppGatewayApi.Measurement.Dto
{
    public class CheckOutResultDto
    {
        public int Version { get; set; }
    }
}
