/*
 * Reads, checks, replaces or clears the custom logo's bytes, and exposes its file name.
 */
using System.Threading.Tasks;

namespace WebAppGatewayApi.Services
{
    public interface ICustomLogoService
    {
        Task<byte[]> GetCustomLogo();
        Task<bool> HasCustomLogo();
        string CustomLogoFileName { get; }
        Task SetCustomLogo(byte[] bytes);
        Task ClearCustomLogo();
    }
}
