/*
 * Adds each file directly inside the configured log folder to the report archive, under a "Logs"
 * folder, keeping the plain file names. The copying runs synchronously inside GenerteReport, which
 * then returns an already completed task. Subfolders are not included.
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
    class LogsSystemReportModule : SystemReportModule
    {
        private readonly ISettings settings;
        private readonly ILog log;
        protected override string PathInArchive => "Logs";

        public LogsSystemReportModule(
            ISettings settings,
            ILog log)
        {
            this.settings = settings;
            this.log = log;
        }

        public override Task GenerteReport(ZipArchive archive, CancellationToken ct)
        {
            log.Info("Adding logs from " + settings.LogsPath);
            ZipDirectory(settings.LogsPath, PathInArchive, archive);
            return Task.CompletedTask;
        }
    }
}
