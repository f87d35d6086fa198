/*
 * Starts the blob repository service: it sets the shared properties, reads the base URL and hosts
 * the OWIN app that Startup configures there.
 */
using System;
using ConfigurationService.Client;
using Microsoft.Owin.Hosting;

namespace BlobRepositoryService {
  public class Program {
    static void Main() {
      AppProperties.Instance = new AppProperties();
      var url = AppProperties.Instance.GetProperty(AppProperties.ServiceBaseUrl).StringValue();

      // Serves requests until a console line is read.
      using (WebApp.Start<Startup>(url)) {
        Console.ReadLine();
      }
    }
  }
}
