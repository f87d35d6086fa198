/*
 * Reports whether a device firmware version is older than any bundled upgrade, by comparing packed
 * version numbers.
 */
using DorriNo.Common.Autofac;
using RalvoRix.Services;
using System;
using System.Linq;

namespace DorriNo.StandaloneApp.Backend.Services.Firmwares
{
    class FirmwareCheckService : IFirmwareCheckService
    {
        bool IFirmwareCheckService.HasUpdates(string version)
        {
            // A null version is reported as having no update.
            if(version!=null)
            {
                // For example, "5.1.1" packs below the bundled "5.4.0" and gives true, while
                // "5.4.0" gives false.
                var versionNumber = FirmwareFileHelper.AsNumber(version);
                return FirmwareFileHelper.UpgradeVersion
                    .Any(v => v.Version.AsNumber() > versionNumber);
            }
            return false;
        }
    }
}
