/*
 * Maps a measurement and its local entry time to a result file path.
 */
using System;

namespace MeasurementService.Helpers
{
    public interface IMeasurementFilePathProvider
    {
        string GetResultFilePath(MeasurementIdAndSubstanceName measurementIdAndSubstanceName, DateTime entryTimeLocal);
    }
}
