// Stand-in for the TenantService: hosts the in-memory tenant and licence routes of TenantService.Client on the URL of its App.config.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Newtonsoft.Json;
using StandIns;
using TenantService.Dto;

namespace TenantService
{
    public class Program
    {
        /// <summary>Every member is used under lock (Tenants).</summary>
        public static List<TenantDto> Tenants;

        static void Main()
        {
            // Serves requests until standard input closes or a line is read.
            using (Start(ConfigurationManager.AppSettings["Url"]))
            {
                Console.ReadLine();
            }
        }

        /// <summary>
        /// Loads the tenants from TenantService.json beside the assembly and serves them at url.
        /// </summary>
        public static IDisposable Start(string url)
        {
            Tenants = JsonConvert.DeserializeObject<List<TenantDto>>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TenantService.json")));
            Tenants.ForEach(t => t.Credits = 0);
            return StandInHost.Start<Program>(url);
        }
    }

    /// <summary>
    /// Unpaid: no credits, nothing bought. Only a test's own call may set a balance;
    /// no route or setting does.
    /// </summary>
    public static class Billing
    {
        public static int Balance { get; set; }
    }
}
