/*
 * Answers the gateway's firmware queries from the fixed catalogue in FirmwareFileHelper instead of
 * from stored firmware. A listing offers the single 5.4.0 upgrade unless the caller already has a
 * newer version. The required-update query puts the 5.1.1 baseline before that upgrade when the
 * current version is below the baseline.
 */
using DorriNo.Common.Autofac;
using Microsoft.Owin.Cors;
using RalvoRix.Client;
using RalvoRix.Dto;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace DorriNo.StandaloneApp.Backend.Services.Firmwares
{
    class GatewayFirmwareService : object, IFirmwareApi
    {
        Task IFirmwareApi.AddFirmware(FirmwareWithFileDto firmware)
        {
            throw new System.NotImplementedException();
        }

        Task IFirmwareApi.DeleteFirmware(string version)
        {
            throw new System.NotImplementedException();
        }

        Task<FirmwareDto> IFirmwareApi.GetFirmware(string version)
        {
            throw new System.NotImplementedException();
        }

        Task<FirmwareDto> IFirmwareApi.GetFirmware(int version)
        {
            throw new System.NotImplementedException();
        }

        Task<HttpResponseMessage> IFirmwareApi.GetFirmwareFile(string version)
        {
            throw new System.NotImplementedException();
        }

        Task<IList<FirmwareDto>> IFirmwareApi.GetFirmwares(string minVersion)
        {
            var dto = FirmwareFileHelper.UpgradeVersion;
            // For example, minVersion "5.5.0" yields an empty list, while "5.4.0" or null still
            // gets 5.4.0.
            if(FirmwareFileHelper.NewerThanLatest(minVersion))
            {
                dto = new FirmwareDto[0];
            }

            return Task.FromResult(dto);
        }

        Task<IList<FirmwareDto>> IFirmwareApi.GetRequired(string targetVersion, string currentVersion)
        {
            var dto = FirmwareFileHelper.UpgradeVersion;
            // For example, currentVersion "5.0.0" or null returns 5.1.1 then 5.4.0, in that order,
            // while "5.2.0" returns only 5.4.0.
            if (!FirmwareFileHelper.ValidVersion(currentVersion))
            {
                dto = FirmwareFileHelper.AllVersions;
            }

            return Task.FromResult(dto);
        }
    }
}
