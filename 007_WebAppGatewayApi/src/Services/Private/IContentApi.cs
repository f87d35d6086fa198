using System.Threading.Tasks;
using RestEase;
using WebAppGatewayApi.Services.Private;

namespace WebAppGatewayApi.Services.Private
{
    /// <summary>
    /// RestEase interface whose paths are relative to the client's base address. Bodies come back
    /// as untyped objects.
    /// </summary>
    public interface IContentApi
    {
        [Get( "wp-json/wp/v2/posts" )]
        Task<object> GetContent( [Query( "filter[category_name]" )] string category );

        [Get( "wp-json/wp/v2/posts/{id}" )]
        Task<object> GetItem( [Path] string id );

        [Get( "wp-json/wp/v2/posts?filter[category_name]=dorrino-news" )]
        Task<object> GetNews();

        /// <summary>
        /// per_page=2 limits the video list to two posts.
        /// </summary>
        [Get( "wp-json/wp/v2/posts?filter[category_name]=dorrino-video&per_page=2" )]
        Task<object> GetVideos();

        [Get( "wp-json/wp/v2/posts?filter[category_name]=dorrino-footer" )]
        Task<object> GetFooter();

        [Get( "wp-json/wp/v2/posts?filter[category_name]=dorrino-header" )]
        Task<object> GetHeader();

        /// <summary>
        /// The user guide is a page looked up by slug, not a post filtered by category.
        /// </summary>
        [Get( "wp-json/wp/v2/pages?filter[slug]=dorrino-user-guide" )]
        Task<object> GetUserGuide();
    }
}
