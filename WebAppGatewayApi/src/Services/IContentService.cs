/*
 * Async access to the content items: news and video lists, a single item by id, and the footer,
 * header and user guide.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WebAppGatewayApi.Dto;

namespace WebAppGatewayApi.Services
{
    public interface IContentService
    {
        Task<IEnumerable<ContentItemDto>> GetNews();
        Task<ContentItemDto> GetItem( string id );
        Task<IEnumerable<ContentItemDto>> GetVideos();
        Task<ContentItemDto> GetFooter();
        Task<ContentItemDto> GetHeader();
        Task<ContentItemDto> GetUserGuide();
    }
}
