/*
 * Yields a firmware file as a stream for the given version string.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace IndicatorGatewayApi.Indicator.Services
{
    public interface IFirmwareV1Service
    {
        Task<Stream> GetFirmwareFile(string version);
    }
}
