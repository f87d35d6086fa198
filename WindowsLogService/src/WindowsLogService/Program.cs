using System;
using System.Net.Http;
using Microsoft.Owin.Hosting;
using Owin;
using System.Web.Http;
using MoreLinq;
using WindowsAuthorizationService.Repositories;
using WindowsLogService.Db;
using WindowsLogService.Dto;
using WindowsLogService.Configs;
using WindowsLogService.Db.Data;
using Autofac.Integration.WebApi;
using ConfigurationService.Client;
using ConfigurationService.Dto;

namespace WindowsLogService
{
    public class Program
    {
        static void Main()
        {
            string baseAddress = "http://localhost:8090/";

            // Start OWIN host 
            using (WebApp.Start<Startup>(url: baseAddress))
            {
                // Create HttpClient and make a request to api/windowsLog 
                HttpClient client = new HttpClient();

                // Result blocks until the response arrives, so the request completes before
                // anything is printed.
                var response = client.GetAsync(baseAddress + "api/windowsLog").Result;

                Console.WriteLine(response);
                Console.WriteLine(response.Content.ReadAsStringAsync().Result);
                // Waits for Enter, because leaving the using block disposes the host and stops it
                // listening.
                Console.ReadLine();
            }
        }

    }

    public class Startup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            // Configure Web API for self-host. 
            HttpConfiguration config = new HttpConfiguration();
            // The attribute routes (api/winlogs/list) are the ones the gateway's client calls.
            WebApiConfig.Register(config);
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            appBuilder.UseWebApi(config);
            // The controller uses the static Mapper, so it has to be initialized here before any
            // request is mapped.
            // The import reads the users through WindowsAuthorizationService's repository, which maps with WindowsAuthorizationService's maps.
            AutoMapper.Mapper.Initialize(cfg => { MapperConfig.Configure(cfg); WindowsAuthorizationService.MapperConfig.Configure(cfg); });
        }
    }

}
