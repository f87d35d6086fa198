/*
 * Turns on Swagger for the gateway's Web API with a title, a description and the path of the XML
 * comments file.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using DorriNo.Common.Web.Swagger;

namespace WebAppGatewayApi
{
    public class SwaggerConfig
    {
        public static void Register(HttpConfiguration config)
        {
            SwaggerUtil.EnableSwagger(
                config,
                "Web Application Gateway API",
                "Gateway used for accessing DorriNo from the Web Application.",
                new[] { GetXmlCommentsPath("WebAppGatewayApi.XML") });
        }

        private static string GetXmlCommentsPath(string name)
        {
            // Under ASP.NET hosting the XML file is looked for in the bin folder below the base
            // directory; otherwise it is looked for in the base directory itself.
            var dir = HostingEnvironment.IsHosted
                ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin")
                : AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(dir, name);
        }
    }
}
