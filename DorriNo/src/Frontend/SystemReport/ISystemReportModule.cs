/*
 * Contract for report modules that receive a zip archive and cancellation token and return an
 * awaitable task.
 */
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace DorriNo.StandaloneApp.Frontend.SystemReport
{
    public interface ISystemReportModule
    {
        Task GenerteReport(ZipArchive archive, CancellationToken ct);
    }
}
