// Stand-in for the AuthorizationService: hosts the in-memory sign-in routes of 029 on the URL of its App.config.
using System;
using System.Configuration;
using System.IO;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Owin;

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
            return WebApp.Start(new StartOptions(url), app =>
            {
                var config = new HttpConfiguration();
                // Only this assembly's controllers, so it can share a process with other services.
                config.Services.Replace(typeof(IHttpControllerTypeResolver), new DefaultHttpControllerTypeResolver(t =>
                    t.Assembly == typeof(Program).Assembly && t.IsPublic && !t.IsAbstract && typeof(IHttpController).IsAssignableFrom(t)));
                config.MapHttpAttributeRoutes();
                config.Formatters.Remove(config.Formatters.XmlFormatter);
                app.UseWebApi(config);
            });
        }
    }
}
