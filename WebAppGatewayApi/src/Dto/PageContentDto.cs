/*
 * Groups lists of news and video content items with a single footer item.
 */
using System.Collections.Generic;

namespace WebAppGatewayApi.Dto
{
    public class PageContentDto
    {
        public IEnumerable<ContentItemDto> News { get; set; }
        public IEnumerable<ContentItemDto> Videos { get; set; }
        public ContentItemDto Footer { get; set; }
    }
}
