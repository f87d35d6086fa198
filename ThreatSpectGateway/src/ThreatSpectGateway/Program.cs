using System;
using ConfigurationService.Client;
using Microsoft.Owin.Hosting;

namespace ThreatSpectGateway
{
    public class Program
    {
        static void Main()
        {
            // Startup makes its own AppProperties.Instance; this one only gives the URL to listen on.
            var url = new AppProperties().GetProperty(AppProperties.ServiceBaseUrl).StringValue();

            // Serves requests until a console line is read.
            using (WebApp.Start<Startup>(url))
            {
                Console.ReadLine();
            }
        }
    }
}
