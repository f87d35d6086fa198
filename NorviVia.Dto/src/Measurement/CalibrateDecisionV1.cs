/*
 * Says whether the old or new calibration is kept, stored as uppercase strings.
 */
using System.Runtime.Serialization;

namespace NorviVia.Dto.Measurement
{
    public enum CalibrateDecisionV1
    {
        [EnumMember(Value = "OLD_CALIBRATION")]
        OldCalibration = 0,
        [EnumMember(Value = "NEW_CALIBRATION")]
        NewCalibration = 1
    }
}
