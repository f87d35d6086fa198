// Stand-in for the AuthorizationService: hosts the in-memory sign-in routes of AuthorizationService.Client on the URL of its App.config.
using System;
using System.Configuration;
using System.IO;
using Newtonsoft.Json;
using StandIns;

namespace AuthorizationService
{
    public class Program
    {
        static void Main()
        {
            // Serves requests until standard input closes or a line is read.
            using (Start(ConfigurationManager.AppSettings["Url"]))
            {
                Console.ReadLine();
            }
        }

        /// <summary>
        /// Loads users and roles from AuthorizationService.json beside the assembly and serves them at url.
        /// </summary>
        public static IDisposable Start(string url)
        {
            Store.Current = JsonConvert.DeserializeObject<Store>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AuthorizationService.json")));
            return StandInHost.Start<Program>(url);
        }
    }
}
