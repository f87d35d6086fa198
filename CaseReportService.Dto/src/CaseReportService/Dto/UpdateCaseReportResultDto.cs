/*
 * Pairs a case report Id with a Version number as the result of an update.
 */
using System;

namespace CaseReportService.Dto
{
    public class UpdateCaseReportResultDto
    {
        public string Id { get; set; }

        public int Version { get; set; }
    }
}
