/*
 * Defines a command queued for one indicator: its type, its status, debug text, a list of ids and
 * a flag marking system commands.
 */
using System.ComponentModel.DataAnnotations;
using DorriNo.Common;
using DorriNo.Common.Db;

namespace RalvoRix.Db.Data
{
    /// <summary>
    /// Values are persisted as integers and are not sequential in declaration order
    /// (DebugLogsFromDevice is 11), so keep existing numbers when adding members.
    /// </summary>
    public enum IndicatorCommandType
    {
        LogFromDevice = 0,
        DebugLogsFromDevice = 11,
        ConfigFromDevice = 1,
        ConfigToDevice = 2,
        MeasurementIdsFromDevice = 3,
        MeasurementHeadsFromDevice = 4,
        MeasurementsFromDevice = 5,
        LibraryHeadsFromDevice = 6,
        LibrariesFromDevice = 7,
        LibraryToDevice = 8,
        UpdateFileToDevice = 9,
        RebootDevice = 10,
        FactoryCalibrationFromDevice = 12,
        FactoryCalibrationToDevice = 13,
        GetActiveMeasurementHead = 14
    }

    public enum IndicatorCommandStatus
    {
        New = 0,
        Pending = 1,
        Aborted = 2,
        Rejected = 3,
        Done = 4,
        Processing = 5,
        Error = 6,
        FinishedWithErrors = 7,
        Waiting = 8
    }

    public class IndicatorCommand : BaseModel
    {
        /// <summary>
        /// EF does not generate string keys, so the caller must set Id before saving.
        /// </summary>
        [Key]
        public string Id { get; set; }

        public IndicatorCommandType Type { get; set; }

        public string IndicatorId { get; set; }

        public IndicatorCommandStatus Status { get; set; }

        public string DebugInfo { get; set; }

        public virtual PersistableStringCollection IdList { get; set; }

        public bool IsSystemCommand { get; set; }
    }
}
