/*
 * One piece of page content: an id, a date, a title, the full text and an excerpt.
 */
using System;

namespace WebAppGatewayApi.Dto
{
    public class ContentItemDto
    {
        public string Id { get; set; }
        public DateTime Date { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Excerpt { get; set; }
    }
}
