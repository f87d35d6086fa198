/*
 * Implements the indicator-side firmware service over the fixed catalogue held by
 * FirmwareFileHelper, returning catalogue entries as database entity objects.
 */
using DorriNo.Common.Autofac;
using RalvoRix.Db.Data;
using RalvoRix.Dto;
using RalvoRix.Services;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorriNo.StandaloneApp.Backend.Services.Firmwares
{
    class IndicatorFirmwareService : IFirmwareService
    {
        Task IFirmwareService.AddFirmware(Firmware firmware, byte[] file, string user)
        {
            throw new System.NotImplementedException();
        }

        void IFirmwareService.DeleteFirmware(string version)
        {
            throw new System.NotImplementedException();
        }

        IList<Firmware> IFirmwareService.GetAvailableFirmware(string minVersion)
        {
            throw new System.NotImplementedException();
        }

        Firmware IFirmwareService.GetFirmwareById(int id)
        {
            throw new System.NotImplementedException();
        }

        Firmware IFirmwareService.GetFirmwareByVersion(string version)
        {
            throw new System.NotImplementedException();
        }

        byte[] IFirmwareService.GetFirmwareFile(string version)
        {
            throw new System.NotImplementedException();
        }

        IList<Firmware> IFirmwareService.GetRequiredUpdates(string currentVersion, string targetVersion)
        {
            // Whatever versions are passed in, the result is the single 5.4.0 upgrade, which
            // ToFirmware converts into a new list of Firmware entities on each call.
            return FirmwareFileHelper.UpgradeVersion.ToFirmware();
        }
    }
}
