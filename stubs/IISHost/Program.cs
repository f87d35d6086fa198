// Stand-in for IIS: does IIS's part for one site folder (usage: mono IISHost.exe <siteDir> <url>).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using Microsoft.Owin;
using Microsoft.Owin.Hosting;
using Owin;

namespace IISHost
{
    public static class Program
    {
        /// <summary>
        /// Hosts the site folder at url until standard input closes. This assembly is copied into
        /// the site's bin, where the site's ASP.NET AppDomain loads it from.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono IISHost.exe <siteDir> <url>");
                return 1;
            }
            var siteDir = Path.GetFullPath(args[0]);
            var self = typeof(Program).Assembly.Location;
            var copy = Path.Combine(siteDir, "bin", Path.GetFileName(self));
            if (!string.Equals(Path.GetFullPath(self), copy, StringComparison.Ordinal))
            {
                File.Copy(self, copy, true);
            }

            var site = (Site)ApplicationHost.CreateApplicationHost(typeof(Site), "/", siteDir);
            site.Start(args[1]);
            Console.WriteLine("Listening on " + args[1]);
            while (Console.In.ReadLine() != null)
            {
            }
            site.Stop();
            return 0;
        }
    }

    /// <summary>The site's side, living in its ASP.NET-hosted AppDomain.</summary>
    public class Site : MarshalByRefObject
    {
        private IDisposable server;

        public override object InitializeLifetimeService() => null;

        /// <summary>
        /// What IIS runs at application start: the Global.asax application's Application_Start,
        /// then the OWIN Startup (the class Startup in the namespace named like its assembly).
        /// </summary>
        public void Start(string url)
        {
            SetContext(null);
            var assemblies = Directory.GetFiles(HttpRuntime.BinDirectory, "*.dll")
                .Select(f => Assembly.Load(AssemblyName.GetAssemblyName(f))).ToList();

            var globalAsax = HostingEnvironment.MapPath("~/Global.asax");
            if (File.Exists(globalAsax))
            {
                var typeName = Regex.Match(File.ReadAllText(globalAsax), "Inherits\\s*=\\s*\"([^\"]+)\"").Groups[1].Value;
                var type = assemblies.Select(a => a.GetType(typeName)).First(t => t != null);
                var start = type.GetMethod("Application_Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                start?.Invoke(Activator.CreateInstance(type), start.GetParameters().Length == 0 ? null : new object[] { this, EventArgs.Empty });
            }

            var startup = assemblies.Select(a => a.GetType(a.GetName().Name + ".Startup")).First(t => t != null);
            var configuration = (Action<IAppBuilder>)Delegate.CreateDelegate(typeof(Action<IAppBuilder>), Activator.CreateInstance(startup), "Configuration");
            server = WebApp.Start(new StartOptions(url), app =>
            {
                app.Use(new Func<OwinMiddleware, OwinMiddleware>(next => new ContextMiddleware(next)));
                configuration(app);
            });
        }

        public void Stop()
        {
            server.Dispose();
        }

        /// <summary>Gives the thread a current HttpContext, which HostingEnvironment.MapPath needs.</summary>
        private static void SetContext(string remoteAddress)
        {
            HttpContext.Current = new HttpContext(new WorkerRequest(remoteAddress));
        }

        /// <summary>The request as HttpContext.Current.Request shows it: only its client address.</summary>
        private class WorkerRequest : SimpleWorkerRequest
        {
            private readonly string remoteAddress;

            public WorkerRequest(string remoteAddress) : base("", "", TextWriter.Null)
            {
                this.remoteAddress = remoteAddress;
            }

            public override string GetRemoteAddress() => remoteAddress ?? base.GetRemoteAddress();
        }

        /// <summary>Every request runs with a current HttpContext, as under IIS.</summary>
        private class ContextMiddleware : OwinMiddleware
        {
            public ContextMiddleware(OwinMiddleware next) : base(next) { }

            public override Task Invoke(IOwinContext context)
            {
                SetContext(context.Request.RemoteIpAddress);
                return Next.Invoke(context);
            }
        }
    }
}
