/*
 * Starts the OWIN web host at the base URL read from the named connection string and keeps it
 * running until Enter is pressed.
 */
using ConfigurationService.Client;
using Microsoft.Owin.Hosting;
using System;
using System.Configuration;


namespace DatabaseBackupService
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string baseAddress = ConfigurationManager.ConnectionStrings["DatabaseBackupServiceBaseUrl"].ToString();

            using (WebApp.Start<Startup>(url: baseAddress))
            {
                Console.ReadLine();
            }
        }
    }
}
