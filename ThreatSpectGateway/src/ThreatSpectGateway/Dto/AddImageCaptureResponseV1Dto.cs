/*
 * Empty response body returned after an image capture is stored.
 */
namespace ThreatSpectGateway.Dto
{
    public class AddImageCaptureResponseV1Dto
    {
    }
}
