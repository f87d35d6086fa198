/*
 * A full case report: Id, Version, Tag and Time, plus an ordered list of items. Items is null
 * until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace CaseReportService.Dto
{

    public class CaseReportDto
    {
        public string Id { get; set; }

        public int Version { get; set; }

        public string Tag { get; set; }

        public DateTime Time { get; set; }

        public List<CaseReportItemDto> Items { get; set; }
    }
}
