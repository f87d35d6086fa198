using System;
using System.Configuration;
using Microsoft.Owin.Hosting;

namespace ConfigurationService
{
    public class Program
    {
        static void Main()
        {
            // The address comes from this program's own config file, since the service cannot ask itself.
            var baseUrl = ConfigurationManager.AppSettings["BaseUrl"];
            using (WebApp.Start<Startup>(baseUrl))
            {
                Console.WriteLine("ConfigurationService listening on " + baseUrl);
                Console.ReadLine();
            }
        }
    }
}
