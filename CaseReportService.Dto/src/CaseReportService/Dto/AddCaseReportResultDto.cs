/*
 * Pairs a case report Id with a Version number as the result of an add.
 */
using System;

namespace CaseReportService.Dto
{
    public class AddCaseReportResultDto
    {
        public string Id { get; set; }

         public int Version { get; set; }
    }
}
