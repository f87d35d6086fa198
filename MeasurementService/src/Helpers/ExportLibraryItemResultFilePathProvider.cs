/*
 * Builds result file names under the measurement root from the substance name, then the local
 * entry time, then the measurement id without its first four characters.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using log4net;

namespace MeasurementService.Helpers
{
    internal class ExportLibraryItemResultFilePathProvider : AbstractMeasurementFilePathProvider
    {
        public ExportLibraryItemResultFilePathProvider(IFileSystem fileSystem, ILog log, string measurementPath)
            : base(fileSystem, log, measurementPath)
        {
        }

        public override string GetResultFilePath(MeasurementIdAndSubstanceName measurementIdAndSubstanceName, DateTime entryTimeLocal)
        {
            // Substring(4) throws ArgumentOutOfRangeException for a measurement id shorter than
            // four characters.
            return Path.Combine(_measurementPath,
                $"{measurementIdAndSubstanceName.SubstanceName}_{entryTimeLocal:yyyy-MM-dd--HH-mm-ss}_{measurementIdAndSubstanceName.MeasurementId.Substring(4)}_result.json");
        }
    }
}
