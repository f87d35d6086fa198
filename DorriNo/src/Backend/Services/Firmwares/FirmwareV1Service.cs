/*
 * Serves the firmware upgrade file to indicators and records the requested version and the file
 * path on the current audit entry, when there is one.
 */
using DorriNo.Common.Autofac;
using DorriNo.Common.Audit;
using IndicatorGatewayApi.Indicator.Services;
using log4net;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static AuditLogService.Db.Data.Entity;
using AuditLogService.Extensions;

namespace DorriNo.StandaloneApp.Backend.Services.Firmwares
{
    class FirmwareV1Service : IFirmwareV1Service
    {
        private IAuditContext _auditContext;

        public FirmwareV1Service(IAuditContext auditContext)
        {
            _auditContext = auditContext;
        }

        Task<Stream> IFirmwareV1Service.GetFirmwareFile(string version)
        {
            Stream retVal = null;
            // Keeps the text after the last colon, so "fw:5.4.0" gives "5.4.0"; text without a
            // colon is kept whole.
            var v = version?.Split(':').LastOrDefault();
            if (v != null)
            {
                _auditContext.Entry?.AddEntity(Types.FirmwareVersion, v);
            }
            // Versions below 5.1.1, and null, get a null stream.
            if (FirmwareFileHelper.ValidVersion(v))
            {
                // May throw ArgumentException when the file's hash differs from the stored one.
                var upgradePath = FirmwareFileHelper.FirmwareUpgradeFilePath;
                _auditContext.Entry?.AddEntity(Types.FilePath, upgradePath);
                // The caller owns the opened stream and must dispose it.
                retVal = new FileStream(upgradePath, FileMode.Open, FileAccess.Read);
            }
            return Task.FromResult(retVal);
        }
    }
}
