/*
 * Kinds of entity an entry can cover. Explicit numbers keep each value fixed if members are
 * reordered, and Unknown is zero, the default of an unset field.
 */
namespace AuditLogService.Dto
{
	public enum EntityTypes
	{
        Unknown = 0,
        CaseReport = 1,
        Measurement = 2,
        Library = 3,
        LibraryItem = 4,
        User = 5,
        Device = 6,
        DeviceSerialNumber = 7,
        Spectroscopist = 8,
        SessionNo = 9,
        Blob = 10,
        FirmwareId = 11,
        FirmwareVersion = 12,
        FileId = 13,
        FilePath = 14,
        InstrumentFileId = 15,
        IndicatorCommand = 16,
        IndicatorSettings = 17,
    }
}
