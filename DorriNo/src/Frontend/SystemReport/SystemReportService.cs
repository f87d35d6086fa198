/*
 * Writes a zip report by passing one shared archive to each module in turn. The constructor first
 * copies the tenant and user token from settings into the shared user context, so they are in
 * place before any module runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using DorriNo.Common.Autofac;
using DorriNo.Common.Token;
using DorriNo.StandaloneApp.Backend;
using log4net;

namespace DorriNo.StandaloneApp.Frontend.SystemReport
{
    [InstancePerDependency]
    public class SystemReportService
    {
        private readonly ILog log;

        public SystemReportService(
            ISettings settings,
            IUserContext userContext,
            ILog log)
        {
            this.log = log;
            userContext.Tenant = settings.Tenant;
            userContext.Token = settings.UserToken;
        }

        public async Task GenerateReport(string zipPath, IEnumerable<ISystemReportModule> modules, CancellationToken ct)
        {
            log.Info("Generating system report (" + zipPath + ")");

            // FileMode.Create overwrites an existing file. Disposing the archive at the end of
            // this block writes it out, even when a module throws or cancellation stops the loop.
            using (var zipToOpen = new FileStream(zipPath, FileMode.Create))
            using (var archive = new ZipArchive(zipToOpen, ZipArchiveMode.Update))
            {
                foreach (var module in modules)
                {
                    // Cancellation is checked only between modules. It raises
                    // OperationCanceledException and leaves a partial zip on disk.
                    ct.ThrowIfCancellationRequested();
                    await module.GenerteReport(archive, ct);
                }
            }
            
            log.Info("System report complete");
        }
    }
}
