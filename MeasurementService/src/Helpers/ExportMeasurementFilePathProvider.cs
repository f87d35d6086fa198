/*
 * Builds result file names under the measurement root from the local entry time and the
 * measurement id without its first four characters. The time format uses dashes instead of colons,
 * so the names sort by time.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using log4net;

namespace MeasurementService.Helpers
{
    internal class ExportMeasurementFilePathProvider : AbstractMeasurementFilePathProvider
    {
        public ExportMeasurementFilePathProvider(IFileSystem fileSystem, ILog log, string measurementPath)
            : base(fileSystem, log, measurementPath)
        {
        }

        public override string GetResultFilePath(MeasurementIdAndSubstanceName measurementIdAndSubstanceName, DateTime entryTimeLocal)
        {
            return Path.Combine(_measurementPath,
                $"{entryTimeLocal:yyyy-MM-dd--HH-mm-ss}_{measurementIdAndSubstanceName.MeasurementId.Substring(4)}_result.json");
        }
    }
}
