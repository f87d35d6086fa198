using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using Common.Tests;
using Owin;
using Xunit;

namespace Hosting.Tests
{
    /// <summary>The test site's Global.asax application: it configures Web API, as 034's does.</summary>
    public class SiteApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(config => config.MapHttpAttributeRoutes());
        }
    }

    /// <summary>The test site's OWIN Startup: it serves GlobalConfiguration, as 007's and 039's do.</summary>
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            app.UseWebApi(GlobalConfiguration.Configuration);
        }
    }

    public class SiteController : ApiController
    {
        [HttpGet, Route("api/site")]
        public HttpResponseMessage Get()
        {
            var text = ConfigurationManager.AppSettings["Site"] + " " + File.ReadAllText(HostingEnvironment.MapPath("~/AppSettings.config"));
            return new HttpResponseMessage { Content = new StringContent(text) };
        }
    }

    public class IISHostTests
    {
        [Fact]
        public async Task HostRunsTheSiteUntilStandardInputCloses()
        {
            var site = Path.Combine(Path.GetTempPath(), "iishost-" + Guid.NewGuid().ToString("N"));
            var bin = Directory.CreateDirectory(Path.Combine(site, "bin")).FullName;
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var file in Directory.GetFiles(baseDir, "*.dll"))
            {
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            }
            File.WriteAllText(Path.Combine(site, "Global.asax"), "<%@ Application Inherits=\"Hosting.Tests.SiteApplication\" Language=\"C#\" %>");
            File.WriteAllText(Path.Combine(site, "Web.config"), "<configuration><appSettings><add key=\"Site\" value=\"test\" /></appSettings></configuration>");
            File.WriteAllText(Path.Combine(site, "AppSettings.config"), "<appSettings />");
            var url = $"http://localhost:{LocalServer.FreePort()}/";

            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(baseDir, "IISHost.exe")}\" \"{site}\" {url}")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            using (var host = Process.Start(start))
            {
                try
                {
                    Assert.Equal("Listening on " + url, host.StandardOutput.ReadLine());
                    Assert.Equal("test <appSettings />", await new HttpClient().GetStringAsync(url + "api/site"));
                    host.StandardInput.Close();
                    Assert.True(host.WaitForExit(20000));
                }
                finally
                {
                    if (!host.HasExited) host.Kill();
                    Directory.Delete(site, true);
                }
            }
        }
    }
}
