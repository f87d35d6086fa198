/*
 * Self-hosts the event service. It sets AppProperties.Instance before WebApp.Start, because
 * Startup reads it, then listens on the configured base URL.
 */
using System;
using ConfigurationService.Client;
using Microsoft.Owin.Hosting;

namespace EventService
{
    public class Program
    {
        static void Main()
        {
            AppProperties.Instance = new AppProperties();
            var baseUrl = AppProperties.Instance.GetProperty(AppProperties.ServiceBaseUrl).StringValue();

            // Serves requests until a console line is read.
            using (WebApp.Start<Startup>(baseUrl))
            {
                Console.WriteLine("EventService listening on " + baseUrl);
                Console.ReadLine();
            }
        }
    }
}
