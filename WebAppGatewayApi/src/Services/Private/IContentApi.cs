/*
 * A RestEase interface for the WordPress REST v2 routes. Each method issues one GET, and each
 * returns the JSON as dynamic, so its shape is not checked.
 */
using System.Threading.Tasks;
using RestEase;
using WebAppGatewayApi.Services.Private;

namespace WebAppGatewayApi.Services.Private
{
    public interface IContentApi
    {
        [Get( "wp-json/wp/v2/posts" )]
        Task<dynamic> GetContent( [Query( "filter[category_name]" )] string category );

        [Get( "wp-json/wp/v2/posts/{id}" )]
        Task<dynamic> GetItem( [Path] string id );

        [Get( "wp-json/wp/v2/posts?filter[category_name]=dorrino-news" )]
        Task<dynamic> GetNews();

        /// <summary>
        /// Only 2 video posts are requested per page.
        /// </summary>
        [Get( "wp-json/wp/v2/posts?filter[category_name]=dorrino-video&per_page=2" )]
        Task<dynamic> GetVideos();

        [Get( "wp-json/wp/v2/posts?filter[category_name]=dorrino-footer" )]
        Task<dynamic> GetFooter();

        [Get( "wp-json/wp/v2/posts?filter[category_name]=dorrino-header" )]
        Task<dynamic> GetHeader();

        /// <summary>
        /// The user guide is read from pages by slug, not from posts.
        /// </summary>
        [Get( "wp-json/wp/v2/pages?filter[slug]=dorrino-user-guide" )]
        Task<dynamic> GetUserGuide();
    }
}
