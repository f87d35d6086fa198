/*
 * A configuration snapshot. Settings and DeviceInfo are both Required, so data-annotation
 * validation fails when either is null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RalvoRix.Dto
{
    public class IndicatorConfigurationDto
    {
        public DateTime Timestamp { get; set; }
        [Required]
        public SettingsDto Settings { get; set; }

        [Required]
        public DeviceInfoDto DeviceInfo { get; set; }

        public string IndicatorId { get; set; }
    }
}
