// Stand-in for the content server (Content/WpServerUrl): hosts the posts and pages WebAppGatewayApi's IContentApi reads on the URL of its App.config.
using System;
using System.Configuration;
using System.IO;
using Newtonsoft.Json.Linq;
using StandIns;

namespace ContentServer
{
    public class Program
    {
        /// <summary>ContentServer.json: "posts" and "pages", read only.</summary>
        public static JObject Content;

        static void Main()
        {
            // Serves requests until standard input closes or a line is read.
            using (Start(ConfigurationManager.AppSettings["Url"]))
            {
                Console.ReadLine();
            }
        }

        /// <summary>
        /// Loads the posts and pages from ContentServer.json beside the assembly and serves them at url.
        /// </summary>
        public static IDisposable Start(string url)
        {
            Content = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ContentServer.json")));
            return StandInHost.Start<Program>(url);
        }
    }
}
