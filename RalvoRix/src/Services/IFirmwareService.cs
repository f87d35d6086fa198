using System.Collections.Generic;
using System.Threading.Tasks;
using RalvoRix.Db.Data;

namespace RalvoRix.Services
{
    /// <summary>
    /// Firmware is addressed both by numeric id and by version string. Adding is asynchronous and
    /// records the user.
    /// </summary>
    public interface IFirmwareService
    {
        Firmware GetFirmwareById(int id);
        Firmware GetFirmwareByVersion(string version);
        Task AddFirmware(Firmware firmware, byte[] file, string user);
        void DeleteFirmware(string version);

        /// <summary>
        /// Gets a list of available firmware.
        /// </summary>
        /// <param name="minVersion">Optional, limit to version equal and newer than this.</param>
        /// <returns>List of available firmware.</returns>
        IList<Firmware> GetAvailableFirmware(string minVersion = null);

        /// <summary>
        /// Both versions are strings. The list covers going from currentVersion to targetVersion.
        /// </summary>
        IList<Firmware> GetRequiredUpdates(string currentVersion, string targetVersion);

        byte[] GetFirmwareFile(string version);

    }
}
