/*
 * Kinds of indicator command, numbered from zero in declaration order. Because the numbers are
 * implicit, inserting or reordering a member shifts every later value, which changes what any
 * stored or serialized number means.
 */
namespace RalvoRix.Dto
{
    public enum IndicatorCommandType
    {
        LogFromDevice = 0,
        DebugLogsFromDevice,
        ConfigFromDevice,
        ConfigToDevice,
        MeasurementIdsFromDevice,
        MeasurementHeadsFromDevice,
        MeasurementsFromDevice,
        LibraryHeadsFromDevice,
        LibrariesFromDevice,
        LibraryToDevice,
        UpdateFileToDevice,
        RebootDevice,
        FactoryCalibrationFromDevice,
        FactoryCalibrationToDevice,
        GetActiveMeasurementHead,
    }
}
