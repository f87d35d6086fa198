/*
 * Full case report for the web API with id, version, tag, time and its items, which may be plain
 * items or the image capture and measurement subtypes that carry Data.
 */
using System;
using System.Collections.Generic;

namespace WebAppGatewayApi.CaseReport.Dto
{
    public class CaseReportWebDto
    {
        public string Id { get; set; }
        public int Version { get; set; }
        public string Tag { get; set; }
        public DateTime Time { get; set; }
        public List<CaseReportItemWebDto> Items { get; set; }
    }
}
