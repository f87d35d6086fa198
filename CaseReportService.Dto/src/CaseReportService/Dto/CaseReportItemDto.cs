/*
 * Defines the item kinds, and an item that pairs a kind with a string value and an optional
 * version.
 */
using System;

namespace CaseReportService.Dto
{
    public enum CaseReportItemType
    {
        /// <summary>
        /// First member, so it has value 0 and an unset ItemType reads as Measurement.
        /// </summary>
        Measurement,
        ImageCapture,
        CustomLogo,
        Image,
        Html,
    }

    public class CaseReportItemDto
    {
        public CaseReportItemType ItemType { get; set; }

        public string ItemValue { get; set; }

        /// <summary>
        /// Nullable, so an item may carry no version at all.
        /// </summary>
        public int? Version { get; set; }
    }
}
