/*
 * Instrument settings: a repeat count for adding substances, scan settings (auto-exposure mode,
 * laser power and time) and a calibration validity time.
 */
using System;

namespace RalvoRix.Dto
{
    public class SettingsInstrumentAddSubstanceDto
    {
        public Int32 repeat { get; set; }
    }

    public class SettingsInstrumentScanAutoExposureDto
    {
        /// <summary>
        /// Stays AutoExposureType.Off when no value is supplied.
        /// </summary>
        public AutoExposureType type { get; set; }
    }

    public class SettingsInstrumentScanDto
    {
        public SettingsInstrumentScanAutoExposureDto auto_exposure { get; set; }
        /// <summary>
        /// Stays LaserPower.Off when no value is supplied.
        /// </summary>
        public LaserPower laser_power { get; set; }
        public Double time { get; set; }
    }

    public class SettingsInstrumentDto
    {
        public SettingsInstrumentAddSubstanceDto add_substance { get; set; }
        public SettingsInstrumentScanDto scan { get; set; }
        public Int32 calibration_validity_time { get; set; }
    }
}
