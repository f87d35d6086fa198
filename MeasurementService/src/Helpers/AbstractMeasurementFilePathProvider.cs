/*
 * Base for measurement result path providers: the constructor stores the root folder and creates
 * it through the injected IFileSystem when it is absent. Subclasses turn a measurement id, a
 * substance name and a local entry time into a result file path under that root.
 */
using System;
using System.IO.Abstractions;
using log4net;

namespace MeasurementService.Helpers
{
    internal abstract class AbstractMeasurementFilePathProvider : IMeasurementFilePathProvider
    {
        protected readonly string _measurementPath;

        protected AbstractMeasurementFilePathProvider(IFileSystem fileSystem, ILog log, string measurementPath)
        {
            _measurementPath = measurementPath;

            if (!fileSystem.Directory.Exists(measurementPath))
            {
                log.Info($"Creating folder for cached measurements at {measurementPath}");
                fileSystem.Directory.CreateDirectory(measurementPath);
            }
        }

        public abstract string GetResultFilePath(MeasurementIdAndSubstanceName measurementIdAndSubstanceName, DateTime entryTimeLocal);
    }
}
