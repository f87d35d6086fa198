using System.Web.Http;

using Swashbuckle.Application;

namespace DorriNo.Common.Web.Swagger
{
    public static class SwaggerUtil
    {
        /// <summary>
        /// Serves the service's API description (version v1) with the given title and description,
        /// the action texts coming from the XML documentation files.
        /// </summary>
        public static void EnableSwagger(HttpConfiguration config, string title, string description, params string[] xmlCommentPaths)
        {
            config.EnableSwagger(c =>
            {
                c.SingleApiVersion("v1", title).Description(description);

                foreach (var path in xmlCommentPaths)
                {
                    c.IncludeXmlComments(path);
                }
            });
        }
    }
}
