/*
 * Adds the log files of the service named by settings.NorriTorServiceName to the report archive,
 * in a folder named after the service followed by " Logs". If the service's folder cannot be
 * located, a warning is logged and the report continues without these files.
 */
using System.IO.Abstractions;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using DorriNo.Common.Autofac;
using DorriNo.StandaloneApp.Backend;
using log4net;

namespace DorriNo.StandaloneApp.Frontend.SystemReport.Modules
{
    [InstancePerDependency]
    class NorriTorLogsSystemReportModule : SystemReportModule
    {
        private readonly ISettings settings;
        private readonly ILog log;
        protected override string PathInArchive => settings.NorriTorServiceName + " Logs";

        public NorriTorLogsSystemReportModule(
            ISettings settings,
            ILog log)
        {
            this.settings = settings;
            this.log = log;
        }

        public override Task GenerteReport(ZipArchive archive, CancellationToken ct)
        {
            string path;
            if (!settings.TryGetNorriTorPath(out path))
            {
                log.Warn("Could not find path to " + settings.NorriTorServiceName + " service.");
                return Task.CompletedTask;
            }
            
            log.Info("Adding " + settings.NorriTorServiceName + " service logs from " + path + " as " + PathInArchive + ".");
            // Two passes: one collects rotated logs such as "x.log.1", the other collects files
            // ending in ".InstallLog", both into the same archive folder.
            ZipDirectory(path, PathInArchive, archive, "*.log.*");
            ZipDirectory(path, PathInArchive, archive, "*.InstallLog");

            return Task.CompletedTask;
        }
    }
}
