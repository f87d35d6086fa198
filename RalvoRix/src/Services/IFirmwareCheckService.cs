/*
 * Contract that answers whether updates exist for a given version string.
 */
namespace RalvoRix.Services
{
    public interface IFirmwareCheckService
    {
        bool HasUpdates(string version);
    }
}
