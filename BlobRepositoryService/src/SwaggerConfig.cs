/*
 * Turns on Swagger for the blob repository service's Web API, taking descriptions from
 * BlobRepositoryService.xml in the application's base directory.
 */
using DorriNo.Common.Web.Swagger;
using System;
using System.IO;
using System.Web.Http;

namespace BlobRepositoryService {
  public class SwaggerConfig {
    public static void Register(HttpConfiguration config) {
      SwaggerUtil.EnableSwagger(config, "BlobRepository Service API", "Internal DorriNo micro-service.", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BlobRepositoryService.xml"));
    }
  }
}
