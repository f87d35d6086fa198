/*
 * Hosts the OWIN app configured by Startup at a fixed HTTPS address until a console line is read.
 */
using Microsoft.Owin.Hosting;
using System;

namespace WindowsAuthorizationService
{
    public class Program
    {
        static void Main()
        {
            using (WebApp.Start<Startup>("https://localhost:8091/"))
            {
                Console.ReadLine();
            }
        }
    }
}
