/*
 * Turns on Swagger for the HTTP configuration with the service title and description, and points
 * it at two XML documentation files, one for the service and one for its DTOs. Both file paths are
 * resolved against the application's base directory rather than the working directory.
 */
using DorriNo.Common;
using DorriNo.Common.Web.Swagger;
using System.IO;
using System.Web.Http;

namespace CaseReportService
{
    public class SwaggerConfig
    {
        /// <summary>
        /// Register final configuration for swagger service
        /// </summary>
        /// <param name="config">HTTP configuration</param>
        public static void Register(HttpConfiguration config)
        {
            SwaggerUtil.EnableSwagger(config, "CaseReport Service API", "Internal DorriNo micro-service.",                
                GetXmlCommentsPath("CaseReportService.xml"),
                GetXmlCommentsPath("CaseReportService.Dto.xml")
            );
        }

        private static string GetXmlCommentsPath(string name)
        {
            return Path.Combine(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @""), name);
        }
    }
}
