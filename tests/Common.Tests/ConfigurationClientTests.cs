/*
 * Checks how AppPropertiesBase chooses between a primary configuration server and another one. A
 * property comes from the primary when it answers, from the other server when the primary refuses
 * the connection or stays silent, and from a built-in default when neither server knows it.
 * ConfigurationServer builds a listener that answers only Services/UseTimer with a given value, so
 * the value a test gets back shows which server answered.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using ConfigurationService.Client;
using Xunit;

namespace Common.Tests
{
    public class ConfigurationClientTests
    {
        private class TestProperties : AppPropertiesBase
        {
            /// <summary>
            /// The other server's URL comes first and the primary's second, matching the base
            /// constructor.
            /// </summary>
            public TestProperties(string serviceUrl, string primaryServiceUrl) : base(serviceUrl, primaryServiceUrl) { }
        }

        /// <summary>
        /// Serves only Services/UseTimer, with the given value; everything else is 404.
        /// </summary>
        private static LocalServer ConfigurationServer(string useTimer) => new LocalServer((req, resp) =>
        {
            if (req.Url.AbsolutePath == "/properties/Services/UseTimer")
                LocalServer.WriteJson(resp, 200, "{\"Realm\":\"Services\",\"Name\":\"UseTimer\",\"Value\":\"" + useTimer + "\",\"Updated\":\"2020-01-01T00:00:00\"}");
            else
                resp.StatusCode = 404;
        });

        [Fact]
        public void FallsBackFromThePrimaryToTheOtherServerAndToTheDefault()
        {
            // A free port with nothing listening on it, so connecting to this primary fails.
            var deadPrimary = $"http://localhost:{LocalServer.FreePort()}/";
            using (var server = ConfigurationServer("False"))
            {
                var properties = new TestProperties(server.Url, deadPrimary);

                Assert.Equal("False", properties.GetProperty(AppPropertiesBase.UseTimer).StringValue());
                // Neither server serves ServerName, so the built-in default is returned.
                Assert.Equal("DorriNo Standalone", properties.GetProperty(AppPropertiesBase.ServerName).StringValue());

                // A primary that takes the connection and never answers is given up on quickly.
                var silentPrimary = new TcpListener(IPAddress.Loopback, 0);
                silentPrimary.Start();
                try
                {
                    var watch = Stopwatch.StartNew();
                    var slow = new TestProperties(server.Url, $"http://127.0.0.1:{((IPEndPoint)silentPrimary.LocalEndpoint).Port}/");
                    Assert.Equal("False", slow.GetProperty(AppPropertiesBase.UseTimer).StringValue());
                    // The 10 second bound is what this test counts as giving up quickly.
                    Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), $"took {watch.Elapsed}");
                }
                finally
                {
                    silentPrimary.Stop();
                }
            }
        }

        [Fact]
        public void PrefersTheAnsweringPrimary()
        {
            using (var primary = ConfigurationServer("True"))
            using (var other = ConfigurationServer("False"))
            {
                // Both servers answer with different values, and the primary's "True" is the one
                // returned.
                Assert.Equal("True", new TestProperties(other.Url, primary.Url).GetProperty(AppPropertiesBase.UseTimer).StringValue());
            }
        }
    }
}
