// Stand-in for the content server: the routes of WebAppGatewayApi's IContentApi.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json.Linq;

namespace ContentServer
{
    /// <summary>Posts and pages in the file's order; the filters come as query keys with brackets, which Web API's own query binding renames.</summary>
    [RoutePrefix("wp-json/wp/v2")]
    public class PostsController : ApiController
    {
        private string Filter(string name) => Request.RequestUri.ParseQueryString()[$"filter[{name}]"];

        /// <summary>The posts of a category (all without filter), at most per_page of them.</summary>
        [HttpGet, Route("posts")]
        public IEnumerable<JToken> GetPosts(int per_page = 10)
        {
            var category = Filter("category_name");
            return Program.Content["posts"].Where(p => category == null || p["categories"].Values<string>().Contains(category)).Take(per_page).ToArray();
        }

        [HttpGet, Route("posts/{id:int}")]
        public JToken GetPost(int id) => Program.Content["posts"].FirstOrDefault(p => (int)p["id"] == id)
            ?? throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Invalid post ID."));

        /// <summary>The pages with the slug (all without filter).</summary>
        [HttpGet, Route("pages")]
        public IEnumerable<JToken> GetPages()
        {
            var slug = Filter("slug");
            return Program.Content["pages"].Where(p => slug == null || (string)p["slug"] == slug).ToArray();
        }
    }
}
