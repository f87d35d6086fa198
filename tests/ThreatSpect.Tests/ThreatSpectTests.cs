/*
 * Runs the gateway in-process alongside a real authorization service and a fake configuration and
 * measurement listener, then drives a station's login and image capture through it.
 * ThreatSpectHost answers the two service-URL lookups itself, pointing the measurement service
 * back at its own /MeasurementService path, and queues every imageCapture call it receives in
 * Measurement. The tests read that queue to see what the gateway forwarded. One host serves all
 * tests of the class, so the queue is shared between them.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Common.Tests;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json.Linq;
using ThreatSpectGateway;
using Xunit;

namespace ThreatSpect.Tests
{
    /// <summary>
    /// The gateway as its Program starts it (WebApp.Start of its Startup) on a free port, the authorization stand-in
    /// in-process, and a listener at the ConfigurationService address of App.config that gives both service URLs and
    /// records what reaches the MeasurementService routes (MeasurementService.Client's IImageCaptureApi) under /MeasurementService.
    /// </summary>
    public sealed class ThreatSpectHost : IDisposable
    {
        /// <summary>
        /// Fixed, unlike the two free ports below, because the fixture never tells the gateway this
        /// address.
        /// </summary>
        public const string ServicesUrl = "http://localhost:28092/";
        public readonly string AuthorizationUrl = $"http://localhost:{LocalServer.FreePort()}/";
        public readonly string BaseUrl = $"http://localhost:{LocalServer.FreePort()}/";
        /// <summary>
        /// Concurrent because the listener adds entries on its own threads while a test may be
        /// reading.
        /// </summary>
        public readonly ConcurrentQueue<(string Method, string Path, string Authorization, byte[] Body)> Measurement = new ConcurrentQueue<(string, string, string, byte[])>();
        private readonly LocalServer services;
        private readonly IDisposable authorization, gateway;

        public ThreatSpectHost()
        {
            // Started first, so the listener is already up before the gateway that queries it.
            services = new LocalServer(ServicesUrl, Answer);
            authorization = AuthorizationService.Program.Start(AuthorizationUrl);
            gateway = WebApp.Start<Startup>(BaseUrl);
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath;
            // The authorization URL handed out is the free-port in-process service, and the
            // measurement URL points back at this same listener, so forwarded imageCapture calls
            // are queued and left at HttpListenerResponse's default 200 with nothing set here; any
            // other path gets 404.
            if (path == "/properties/Services/AuthorizationServiceUrl.Internal")
                LocalServer.WriteJson(response, 200, $"{{\"Realm\":\"Services\",\"Name\":\"AuthorizationServiceUrl.Internal\",\"Value\":\"{AuthorizationUrl}\"}}");
            else if (path == "/properties/Services/MeasurementServiceUrl")
                LocalServer.WriteJson(response, 200, $"{{\"Realm\":\"Services\",\"Name\":\"MeasurementServiceUrl\",\"Value\":\"{ServicesUrl}MeasurementService\"}}");
            else if (path.StartsWith("/MeasurementService/api/imageCapture"))
                Measurement.Enqueue((request.HttpMethod, path, request.Headers["Authorization"], LocalServer.ReadBody(request)));
            else
                response.StatusCode = 404;
        }

        /// <summary>
        /// Stopped in reverse order of starting, the gateway first.
        /// </summary>
        public void Dispose()
        {
            gateway.Dispose();
            authorization.Dispose();
            services.Dispose();
        }
    }

    public class ThreatSpectTests : IClassFixture<ThreatSpectHost>
    {
        private readonly ThreatSpectHost host;
        private readonly HttpClient client = new HttpClient();

        public ThreatSpectTests(ThreatSpectHost host)
        {
            this.host = host;
        }

        /// <summary>An export of the station (XML, as its XmlSerializer reads it) with one height and the image.</summary>
        private static StringContent Capture(string heightMetres) => new StringContent(
            "<DorriNoExportData><ExportMetaDataItems>" +
            "<ExportMetaDataItem><ItemValue>bag12.png</ItemValue><ItemName>Filename</ItemName></ExportMetaDataItem>" +
            $"<ExportMetaDataItem><ItemValue>{heightMetres}</ItemValue><ItemName>MainDocument.CaptureDetails.ActualParameters.CaptureArea.HeightMetres</ItemName></ExportMetaDataItem>" +
            "</ExportMetaDataItems><UserComments>bag 12</UserComments><ImageData>AQID</ImageData></DorriNoExportData>",
            Encoding.UTF8, "application/xml");

        [Fact]
        public async Task Station_logs_in_and_its_image_capture_with_the_image_reaches_the_MeasurementService()
        {
            var login = await client.PostAsync(host.BaseUrl + "api/v1/authenticate", new StringContent("{\"user\":\"admin\",\"password\":\"admin\"}", Encoding.UTF8, "application/json"));
            var token = (string)JObject.Parse(await login.Content.ReadAsStringAsync())["token"];
            Assert.False(string.IsNullOrEmpty(token));

            // The height is passed as text, which lets the other test send a value that is not a
            // number.
            var request = new HttpRequestMessage(HttpMethod.Post, host.BaseUrl + "api/v1/imageCapture") { Content = Capture("0.25") };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var response = await client.SendAsync(request);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);

            var calls = host.Measurement.ToArray();
            // Exactly two calls, the capture record and then its file; this count holds only while
            // the other test's refused capture adds nothing to the shared queue.
            Assert.Equal(2, calls.Length);
            var capture = JObject.Parse(Encoding.UTF8.GetString(calls[0].Body));
            Assert.Equal(("POST", "/MeasurementService/api/imageCapture", "Bearer " + token), (calls[0].Method, calls[0].Path, calls[0].Authorization));
            // Filename is carried over, UserComments becomes Notes, the height text 0.25 becomes
            // the number CaptureHeight.Value, and Path is built from the capture's own Id.
            Assert.Equal(("bag12.png", "bag 12", 0.25, "imageCapture/" + capture["Id"]),
                ((string)capture["Filename"], (string)capture["Notes"], (double)capture["CaptureHeight"]["Value"], (string)capture["Path"]));
            // The image goes to a second URL built from that same Id.
            Assert.Equal(("POST", $"/MeasurementService/api/imageCapture/{capture["Id"]}/file"), (calls[1].Method, calls[1].Path));
            // The client (MeasurementService.Client) sends the image as raw bytes.
            Assert.Equal(new byte[] { 1, 2, 3 }, calls[1].Body);
            // The login made the user's first tenant the token's active one.
            Assert.Equal("local", (string)JObject.Parse(await client.GetStringAsync($"{host.AuthorizationUrl}api/authentication/tokens/{token}/tenant"))["TenantId"]);
        }

        [Fact]
        public async Task A_capture_whose_metadata_does_not_parse_is_refused_with_400_and_not_forwarded()
        {
            // No token is sent; the answer checked is a 400, since "tall" is not a number.
            var response = await client.PostAsync(host.BaseUrl + "api/v1/imageCapture", Capture("tall"));

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            // Checked by body content rather than by count, because the queue may also hold the
            // other test's calls.
            Assert.DoesNotContain(host.Measurement, c => Encoding.UTF8.GetString(c.Body).Contains("tall"));
        }
    }
}
