using System.Runtime.Serialization;

namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// V1 definitions for the Indicator Command Types enum
    /// </summary>
    public enum IndicatorCommandTypeV1
    {
        /// <summary>
        /// Request the logfile from the device.  The device responds with the logfile text.
        /// </summary>
        [EnumMember(Value = "LogFromDevice")]
        LogFromDevice = 0,
        /// <summary>
        /// Request the debug logfile from the device.  The device responds with the debug logfile text.
        /// </summary>
        [EnumMember(Value = "DebuglogsFromDevice")]
        DebugLogsFromDevice = 1,
        /// <summary>
        /// Request the device configuration. The device responds with the device configuration.
        /// </summary>
        [EnumMember(Value = "ConfigFromDevice")]
        ConfigFromDevice = 2,
        /// <summary>
        /// Send new device configuration to the device. The device responds with an error or a blank message (no error) to confirm
        /// that the configuration was accepted.
        /// </summary>
        [EnumMember(Value = "ConfigToDevice")]
        ConfigToDevice = 3,
        /// <summary>
        /// Request the list of saved measurement id's. The device responds with a list of id's.  Can be used with
        /// the <see cref="IndicatorCommandTypeV1.MeasurementHeadsFromDevice"/> command type to 
        /// Request the measurement list with multiple commands.
        /// </summary>
        [EnumMember(Value = "MeasurementIdsFromDevice")]
        MeasurementIdsFromDevice = 4,
        /// <summary>
        /// Request the list of saved measurements.  The device responds with a list measurement heads.  The list shows
        /// the measurement head information, but does not send the actual measurement
        /// spectra which is a very large list of floating point numbers.  This message can be used with
        /// <see cref="IndicatorCommandTypeV1.MeasurementIdsFromDevice"/> command type to request the measurement
        /// list with multiple commands.
        /// </summary>
        [EnumMember(Value = "MeasurementHeadsFromDevice")]
        MeasurementHeadsFromDevice = 5,
        /// <summary>
        /// Request the list of saved measurements.  The device responds with a list of measurements including
        /// the spectrum data.  The spectra are very large lists of floating point numbers.
        /// </summary>
        [EnumMember(Value = "MeasurementsFromDevice")]
        MeasurementsFromDevice = 6,
        /// <summary>
        /// Request the list of substance library heads. The device responds with the list of substance library heads.
        /// The spectral data is not included. 
        /// </summary>
        [EnumMember(Value = "LibraryHeadsFromDevice")]
        LibraryHeadsFromDevice = 7,
        /// <summary>
        /// Request the list of substance libraries.  The device responds with a list of substances including
        /// the spectral data.
        /// </summary>
        [EnumMember(Value = "LibrariesFromDevice")]
        LibrariesFromDevice = 8,
        /// <summary>
        /// Send a library to the device to use if the configuration is set to use a file library.
        /// </summary>
        [EnumMember(Value = "LibraryToDevice")]
        LibraryToDevice = 9,
        /// <summary>
        /// Used to update the device firmware.  This command uploads the update file and starts the update process.
        /// The device will send an updated device status after the update is complete or an error occurs.
        /// </summary>
        [EnumMember(Value = "UpdateFileToDevice")]
        UpdateFileToDevice = 10,
        /// <summary>
        /// Reboot the device.
        /// </summary>
        [EnumMember(Value = "RebootDevice")]
        RebootDevice = 11
    }
}
