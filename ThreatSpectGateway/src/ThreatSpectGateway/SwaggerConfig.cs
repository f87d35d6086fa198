/*
 * Turns on Swagger documentation for the Web API configuration, feeding it the build's XML
 * comments file.
 */
using System;
using System.Web.Http;
using DorriNo.Common.Web.Swagger;

namespace ThreatSpectGateway
{
    public class SwaggerConfig
    {
        public static void Register(HttpConfiguration config)
        {
            SwaggerUtil.EnableSwagger(config, "ThreatSpect Gateway API",
                "Gateway used for accessing DorriNo from mireMex ThreatSpect.",
                new[] { GetXmlCommentsPath("ThreatSpectGateway.XML") });
        }

        private static string GetXmlCommentsPath(string name)
        {
            // Under ASP.NET hosting the file is read from the bin subfolder of the base directory;
            // when self-hosted, from the base directory itself.
            return System.IO.Path.Combine(System.Web.Hosting.HostingEnvironment.IsHosted ? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin") : AppDomain.CurrentDomain.BaseDirectory, name);
        }
    }
}
