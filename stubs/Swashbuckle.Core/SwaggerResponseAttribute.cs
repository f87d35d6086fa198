// Stand-in for Swashbuckle.Core: the response annotation on actions.
using System;
using System.Net;

namespace Swashbuckle.Swagger.Annotations
{
    /// <summary>Adds a documented response (status and description) to the action's API description.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class SwaggerResponseAttribute : Attribute
    {
        public SwaggerResponseAttribute(HttpStatusCode statusCode, string description = null)
        {
            StatusCode = statusCode;
            Description = description;
        }

        public HttpStatusCode StatusCode { get; }
        public string Description { get; }
    }
}
