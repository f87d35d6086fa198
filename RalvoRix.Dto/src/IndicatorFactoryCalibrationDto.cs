/*
 * Holds calibration data as a string, together with the time it was taken.
 */
using System;

namespace RalvoRix.Dto
{
    public class IndicatorFactoryCalibrationDto
    {
        public DateTime CalibrationTime { get; set; }
        public string Data { get; set; }
    }
}
