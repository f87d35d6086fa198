/*
 * Turns on Swagger for the service's Web API under the given title, taking descriptions from
 * AuditLogService.xml in the application's base directory.
 */
using DorriNo.Common.Web.Swagger;
using System;
using System.IO;
using System.Web.Http;

namespace AuditLogService
{
    public class SwaggerConfig
    {
        public static void Register(HttpConfiguration config)
        {
            SwaggerUtil.EnableSwagger(config, "AuditLog Service API", "Internal DorriNo micro-service.", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AuditLogService.xml"));
        }
    }
}
