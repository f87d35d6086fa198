/*
 * Contract for the versioned gateway operations: authenticate, add an image capture, and report a
 * version string.
 */
using System.Threading.Tasks;
using ThreatSpectGateway.Dto;

namespace ThreatSpectGateway.Services
{
    public interface IThreatSpectV1Service
    {
        Task<AddImageCaptureResponseV1Dto> AddImageCapture(ImageCaptureV1Dto imageCaptureV1Dto);

        Task<AuthenticationV1Dto> Authenticate(CredentialsDto credentials);

        string Version();
    }
}
