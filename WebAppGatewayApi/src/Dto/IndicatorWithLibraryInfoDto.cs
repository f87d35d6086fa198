/*
 * Combines library details with an indicator count. LibraryVersion and ItemCount are nullable and
 * may be absent, while IndicatorCount is a plain int that defaults to 0.
 */
using System.Collections.Generic;
using RalvoRix.Dto;

namespace WebAppGatewayApi.Dto
{
    public class IndicatorWithLibraryInfoDto
    {
        public string LibraryId { get; set; }

        public int? LibraryVersion { get; set; }

        public IndicatorLibraryState State { get; set; }

        public string Title { get; set; }

        public int? ItemCount { get; set; }

        public IList<string> Languages { get; set; }

        public int IndicatorCount { get; set; }
    }
}
