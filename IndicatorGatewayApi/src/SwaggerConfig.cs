/*
 * Turns on Swagger for the API and feeds it the XML documentation file, so the endpoint comments
 * appear in the generated docs.
 */
using System;
using System.IO;
using System.Web.Hosting;
using System.Web.Http;
using DorriNo.Common.Web.Swagger;

namespace IndicatorGatewayApi
{
    /// <summary>
    /// Setups swagger configuration.
    /// </summary>
    public class SwaggerConfig
    {
        public static void Register(HttpConfiguration config)
        {
            SwaggerUtil.EnableSwagger(config, 
                "Jalmetix Indicator Gateway API",
                "Gateway used for accessing DorriNo from Jalmetix Indicators.", 
                new [] { GetXmlCommentsPath("IndicatorGatewayApi.XML") });
        }

        private static string GetXmlCommentsPath(string name)
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // When hosted under ASP.NET the file is looked for in the bin subfolder; otherwise it
            // is taken from the base directory itself.
            return Path.Combine(HostingEnvironment.IsHosted ? Path.Combine(baseDirectory, "bin") : baseDirectory, name);
        }
    }
}
