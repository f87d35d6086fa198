/*
 * A case report summary with a free-text Description, but no items and no version.
 */
using System;

namespace CaseReportService.Dto
{
    public class CaseReportInfoDto
    {
        public string Id { get; set; }
        public string Tag { get; set; }
        public DateTime Time { get; set; }
        public string Description { get; set; }
    }
}
