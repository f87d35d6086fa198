/*
 * Downloads a firmware file by version from the firmware client and buffers the whole response
 * body into a new MemoryStream, which the caller receives and must dispose.
 */
using DorriNo.Common.Autofac;
using RalvoRix.Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace IndicatorGatewayApi.Indicator.Services
{
    [InstancePerRequest]
    public class FirmwareV1Service : IFirmwareV1Service
    {
        private readonly IFirmwareApi firmwareApi;

        public FirmwareV1Service(IFirmwareApi firmwareApi)
        {
            this.firmwareApi = firmwareApi;
        }

        public async Task<Stream> GetFirmwareFile(string version)
        {
            var firmwareFileAsync = await firmwareApi.GetFirmwareFile(version);
            var outStream = new MemoryStream();
            var readAsStreamAsync = await firmwareFileAsync.Content.ReadAsStreamAsync();
            // The copy is synchronous and holds the full file in memory, so memory use grows with
            // firmware size.
            readAsStreamAsync.CopyTo(outStream);
            return outStream;
        }
    }
}
