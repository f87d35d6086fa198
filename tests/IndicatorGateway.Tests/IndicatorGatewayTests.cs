/*
 * Drives the indicator gateway end to end: GatewayHost starts the sign-in and tenant services, one
 * backend listener and the gateway in-process, and each test sends device requests through
 * HttpClient, then checks both the gateway's reply and what the gateway forwarded upstream. Tests
 * prime GatewayHost.Answers with replies keyed by method and path, and read forwarded requests
 * back from Calls with Sent or Body. Because xUnit shares one GatewayHost across the class,
 * Answers and Calls accumulate across tests, so lookups take the most recent match. One test
 * instead copies the built site into a temporary folder and runs it under IISHost with mono.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Common.Tests;
using IndicatorGatewayApi;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IndicatorGateway.Tests
{
    /// <summary>
    /// The gateway's pipeline as the standalone joins it (WebApiConfig, AutofacConfig, MapperConfig) on a free port,
    /// with the authorization and tenant stand-ins in-process. One listener at the ConfigurationService address of
    /// App.config answers the service URLs, and as IndicatorService, MeasurementService, blob store and audit log it
    /// records each call and serves the answers a test sets.
    /// </summary>
    public sealed class GatewayHost : IDisposable
    {
        /// <summary>
        /// Fixed rather than free, because it is the ConfigurationService address the gateway reads
        /// from App.config; the IIS test also writes it into the site's Web.config in place of
        /// localhost:8081.
        /// </summary>
        public const string BackendUrl = "http://localhost:28193/";
        private readonly string authorizationUrl = $"http://localhost:{LocalServer.FreePort()}/";
        private readonly string tenantUrl = $"http://localhost:{LocalServer.FreePort()}/";
        private readonly LocalServer backend;
        private readonly IDisposable authorization, tenant, gateway;

        /// <summary>
        /// Every backend request in arrival order, with its path including the query string;
        /// nothing is removed, so calls from earlier tests stay here.
        /// </summary>
        public readonly ConcurrentQueue<(string Method, string Path, byte[] Body)> Calls = new ConcurrentQueue<(string, string, byte[])>();
        /// <summary>
        /// Replies for the backend, keyed by method, a space and the path without query, such as
        /// "GET /IndicatorService/api/files/7"; setting the same key again replaces the earlier
        /// reply.
        /// </summary>
        public readonly ConcurrentDictionary<string, (string Type, byte[] Body)> Answers = new ConcurrentDictionary<string, (string, byte[])>();
        public readonly string Url = $"http://localhost:{LocalServer.FreePort()}/";
        public readonly HttpClient Device = new HttpClient();

        /// <summary>
        /// The sign-in request comes last because it needs the in-process authorization service
        /// running; the token it returns is the bearer token every test sends.
        /// </summary>
        public GatewayHost()
        {
            authorization = AuthorizationService.Program.Start(authorizationUrl);
            tenant = TenantService.Program.Start(tenantUrl);
            backend = new LocalServer(BackendUrl, Answer);
            gateway = WebApp.Start(new StartOptions(Url), app =>
            {
                var config = new HttpConfiguration();
                WebApiConfig.Register(config);
                AutofacConfig.Register(app, new AppProperties(), config);
            });
            MapperConfig.Configure();
            // The token the IndicatorService hands a device is the sign-in service's.
            var signIn = JObject.Parse(Device.GetStringAsync(authorizationUrl + "api/authentication/authenticate/user?password=user").Result);
            Token = (string)signIn["Token"];
        }

        public string Token { get; }

        /// <summary>
        /// Serializes the answer as compact UTF-8 JSON and stores it for the route, replacing any
        /// earlier answer.
        /// </summary>
        public void Json(string route, object answer) => Answers[route] = ("application/json", Encoding.UTF8.GetBytes(JToken.FromObject(answer).ToString(Newtonsoft.Json.Formatting.None)));

        /// <summary>
        /// Parses the body of the latest matching call as JSON.
        /// </summary>
        public JToken Sent(string method, string path) => JToken.Parse(Encoding.UTF8.GetString(Body(method, path)));

        /// <summary>
        /// Takes the last call whose method matches and whose path starts with the given prefix, so
        /// a query string after the prefix still matches; Enumerable.Last throws when nothing
        /// matches.
        /// </summary>
        public byte[] Body(string method, string path) => Calls.Last(c => c.Method == method && c.Path.StartsWith(path)).Body;

        /// <summary>
        /// Records every request before answering, then takes the first branch that fits: a service
        /// URL property, an audit-log entry, a primed answer, or an empty status.
        /// </summary>
        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath;
            var body = LocalServer.ReadBody(request);
            Calls.Enqueue((request.HttpMethod, path + request.Url.Query, body));
            var name = path.Split('/').Last();
            if (path.StartsWith("/properties/Services/") && name.EndsWith("Url"))
            {
                // Example: "RalvoRixUrl" becomes BackendUrl + "IndicatorService" and
                // "MeasurementServiceUrl" becomes BackendUrl + "MeasurementService", each sent
                // without the trailing slash; names starting with Authorization or Tenant point at
                // the in-process services instead.
                var url = name.StartsWith("Authorization") ? authorizationUrl : name.StartsWith("Tenant") ? tenantUrl
                    : BackendUrl + name.Replace("RalvoRixUrl", "IndicatorService").Replace("Url", "");
                LocalServer.WriteJson(response, 200, new JObject { ["Realm"] = "Services", ["Name"] = name, ["Value"] = url.TrimEnd('/') }.ToString());
            }
            else if (path.StartsWith("/AuditLogService/api/auditLog/entry"))
                LocalServer.WriteJson(response, 200, "{\"Entry\":" + Encoding.UTF8.GetString(body) + "}");
            else if (Answers.TryGetValue(request.HttpMethod + " " + path, out var answer))
                LocalServer.Write(response, 200, answer.Type, answer.Body);
            else
                response.StatusCode = request.HttpMethod == "GET" ? 404 : 204;
        }

        public void Dispose()
        {
            // Stops the gateway first and then the services it calls, the reverse of the start
            // order.
            gateway.Dispose();
            backend.Dispose();
            tenant.Dispose();
            authorization.Dispose();
        }
    }

    /// <summary>
    /// xUnit builds one GatewayHost for all tests in this class, so primed answers and recorded
    /// calls are shared between the tests.
    /// </summary>
    public class IndicatorGatewayTests : IClassFixture<GatewayHost>
    {
        /// <summary>
        /// IndicatorService calls reach the backend under this prefix, matching the URL that the
        /// property answer builds from RalvoRixUrl.
        /// </summary>
        private const string Ralvo = "/IndicatorService/api/";
        private readonly GatewayHost host;

        public IndicatorGatewayTests(GatewayHost host)
        {
            this.host = host;
        }

        private async Task<HttpResponseMessage> Send(HttpMethod method, string path, HttpContent content = null, bool token = true)
        {
            // An empty body is sent when none is given, and the bearer header is added without
            // validation unless token is false.
            var request = new HttpRequestMessage(method, host.Url + path) { Content = content ?? new StringContent("") };
            if (token) request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + host.Token);
            return await host.Device.SendAsync(request);
        }

        private async Task<string> Ok(HttpMethod method, string path, object json = null)
        {
            // A JSON body is serialized from the object, and the assertion message carries the
            // path, the status code and the response text.
            var response = await Send(method, path, json == null ? null : new StringContent(JToken.FromObject(json).ToString(), Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, $"{path}: {(int)response.StatusCode} {text}");
            return text;
        }

        [Fact]
        public async Task Site_runs_as_IIS_runs_it_with_its_Startup_and_API_description()
        {
            // The site folder the start script assembles: IndicatorGatewayApi's build output in bin/, its Global.asax and config files.
            var tests = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the test binaries to the IndicatorGatewayApi project folder, whose net48
            // Debug output is copied into bin/.
            var source = Path.Combine(tests, "../../../../../IndicatorGatewayApi/");
            var site = Path.Combine(Path.GetTempPath(), "indicatorgateway-" + Guid.NewGuid().ToString("N"));
            var bin = Directory.CreateDirectory(Path.Combine(site, "bin")).FullName;
            foreach (var file in Directory.GetFiles(source + "bin/Debug/net48"))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            File.Copy(source + "Global.asax", Path.Combine(site, "Global.asax"));
            File.Copy(source + "AppSettings.config", Path.Combine(site, "AppSettings.config"));
            // The site's backend address is rewritten to point at the listener this class's
            // GatewayHost runs.
            File.WriteAllText(Path.Combine(site, "Web.config"), File.ReadAllText(source + "Web.config").Replace("http://localhost:8081/", GatewayHost.BackendUrl));
            var url = $"http://localhost:{LocalServer.FreePort()}/";

            // IISHost.exe runs under mono with the site folder and the URL, and its standard input
            // is redirected so the test can close it to end the host.
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(tests, "IISHost.exe")}\" \"{site}\" {url}") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            JObject api;
            using (var iis = Process.Start(start))
            {
                try
                {
                    // Its log lines come first on the same output.
                    string line;
                    // Skips log lines until the listening message for this URL; a null line means
                    // the output ended first, and the next assertion reports that.
                    while ((line = iis.StandardOutput.ReadLine()) != null && line != "Listening on " + url) { }
                    Assert.NotNull(line);
                    api = JObject.Parse(await host.Device.GetStringAsync(url + "swagger/docs/v1"));
                }
                finally
                {
                    // Closed in finally so the host is told to stop even when the swagger request
                    // fails; the test then gives it 20 seconds to exit.
                    iis.StandardInput.Close();
                }
                Assert.True(iis.WaitForExit(20000));
                Assert.Equal("Jalmetix Indicator Gateway API", (string)api["info"]["title"]);
                Assert.NotNull(api["paths"]["/api/heartbeat/v1"]["post"]);
                // Preload writes the log token into ~/AppSettings.config, which only a hosted site can map.
                Assert.Contains("YOUR_LOGENTRIES_TOKEN", File.ReadAllText(Path.Combine(site, "AppSettings.config")));
            }
            Directory.Delete(site, true);
        }

        [Fact]
        public async Task Device_authenticates_sends_a_heartbeat_gets_typed_commands_and_updates_one()
        {
            // Primes the backend: authentication returns the shared token with tenant "local", and
            // the heartbeat reply carries one LogFromDevice command with a file and a position and
            // one RebootDevice command without them.
            host.Json("GET " + Ralvo + "authentication/authenticate/IND-1", new { host.Token, TenantId = "local" });
            host.Json("POST " + Ralvo + "heartbeat/", new
            {
                Timestamp = DateTime.UtcNow, HeartbeatInterval = 10,
                Commands = new object[] { new { Id = "c1", Type = "LogFromDevice", FileId = "f1", Position = 3 }, new { Id = "c2", Type = "RebootDevice" } }
            });

            var auth = JObject.Parse(await Ok(HttpMethod.Get, "api/authentication/v1/authenticate/IND-1?password=secret", null));
            var beat = JObject.Parse(await Ok(HttpMethod.Post, "api/heartbeat/v1", new
            {
                IndicatorId = "IND-1", ModelName = "Indicator 100", Timestamp = DateTime.UtcNow, FirmwareVersion = "1.2", SoftwareVersion = "3.4", FactoryResetPerformed = true
            }));
            await Ok(HttpMethod.Put, "api/commands/v1/c1", new { Status = "Done", DebugInfo = "ok" });

            // The gateway adds the tenant name, and the test expects "Local" for tenant id
            // "local".
            Assert.Equal((host.Token, "local", "Local"), ((string)auth["token"], (string)auth["tenantId"], (string)auth["tenantName"]));
            // The device password reaches the backend in the query string.
            Assert.Contains("password=secret", host.Calls.First(c => c.Path.Contains("authenticate/IND-1")).Path);
            var sent = host.Sent("POST", Ralvo + "heartbeat/");
            // The forwarded heartbeat names this server as the paired server and gains an external
            // IP address.
            Assert.Equal(("IND-1", "DorriNoStandalone"), ((string)sent["IndicatorId"], (string)sent["PairedServerId"]));
            Assert.NotNull((string)sent["ExternalIpAddress"]);
            Assert.Equal(sent["ServerTimestamp"], sent["FactoryResetPerformed"]);
            // Commands come back typed: the log command keeps fileId "f1" and position 3, while
            // the reboot command has no fileId.
            Assert.Equal(("f1", 3), ((string)beat["commands"][0]["fileId"], (int)beat["commands"][0]["position"]));
            Assert.Null(beat["commands"][1]["fileId"]);
            Assert.Equal("ok", (string)host.Sent("PUT", Ralvo + "commands/c1")["DebugInfo"]);
        }

        [Fact]
        public async Task Device_posts_and_reads_its_configuration_and_factory_calibration()
        {
            // The backend settings omit auto_exposure.enable, yet the device reads it as true
            // under settings, and the expiry DateTime comes back formatted as "2030-01-02
            // 03:04:05".
            host.Json("GET " + Ralvo + "configurations/settings/IND-1", new
            {
                instrument = new { scan = new { auto_exposure = new { type = "Extended" } } },
                users = new[] { new { id = "u1", password_expiry_date = new DateTime(2030, 1, 2, 3, 4, 5) } }
            });
            host.Json("GET " + Ralvo + "factorycalibrations/indicator/IND-1", new { Data = "CAL-DATA" });

            var config = JObject.Parse(await Ok(HttpMethod.Get, "api/configurations/v1/indicator/IND-1"));
            await Ok(HttpMethod.Post, "api/configurations/v1", new
            {
                indicatorId = "IND-1",
                settings = new { locale = "en", instrument = new { scan = new { auto_exposure = new { enable = true, type = "off" } } } },
                users = new[] { new { id = "u2", password_expiry_date = "2031-02-03 04:05:06" } }
            });
            var calibration = await Ok(HttpMethod.Get, "api/factorycalibrations/v1/indicator/IND-1");
            // The same calibration post without a body is expected to be refused with 400.
            var noData = await Send(HttpMethod.Post, "api/factorycalibrations/v1/indicator/IND-1?calibrationTime=2020-05-06T07:08:09");
            var posted = await Send(HttpMethod.Post, "api/factorycalibrations/v1/indicator/IND-1?calibrationTime=2020-05-06T07:08:09", new StringContent("NEW-CAL"));

            Assert.True((bool)config["settings"]["instrument"]["scan"]["auto_exposure"]["enable"]);
            Assert.Equal("2030-01-02 03:04:05", (string)config["users"][0]["password_expiry_date"]);
            var sent = host.Sent("POST", Ralvo + "configurations/");
            Assert.Equal("IND-1", (string)sent["IndicatorId"]);
            // Upstream, the type string "off" is sent as the integer 1, and the device's top-level
            // users move under Settings with the expiry string parsed to a DateTime.
            Assert.Equal(1, (int)sent["Settings"]["instrument"]["scan"]["auto_exposure"]["type"]);
            Assert.Equal(new DateTime(2031, 2, 3, 4, 5, 6), (DateTime)sent["Settings"]["users"][0]["password_expiry_date"]);
            Assert.Equal("\"CAL-DATA\"", calibration);
            Assert.Equal(HttpStatusCode.BadRequest, noData.StatusCode);
            var cal = host.Sent("POST", Ralvo + "factorycalibrations/indicator/IND-1");
            Assert.True(posted.IsSuccessStatusCode);
            // The raw request body becomes Data and the calibrationTime query becomes
            // CalibrationTime, and an audit entry records the operation.
            Assert.Equal(("NEW-CAL", new DateTime(2020, 5, 6, 7, 8, 9)), ((string)cal["Data"], (DateTime)cal["CalibrationTime"]));
            Assert.Equal("PostFactoryCalibration", (string)host.Sent("POST", "/AuditLogService/api/auditLog/entry")["Operation"]);
        }

        [Fact]
        public async Task Device_downloads_firmware_and_files()
        {
            host.Answers["GET " + Ralvo + "firmware/1.2/file"] = ("application/octet-stream", new byte[] { 1, 2, 3 });
            host.Answers["GET " + Ralvo + "files/7"] = ("application/octet-stream", new byte[] { 7, 7 });

            // Firmware version 1.2 maps to the backend's firmware/1.2/file, and file id "file:7"
            // maps to files/7, while an id with another prefix gets 404.
            var firmware = await (await Send(HttpMethod.Get, "api/firmware/v1/1.2")).Content.ReadAsByteArrayAsync();
            var file = await (await Send(HttpMethod.Get, "api/files/v1/file:7")).Content.ReadAsByteArrayAsync();
            var unknown = await Send(HttpMethod.Get, "api/files/v1/other:1");

            Assert.Equal(new byte[] { 1, 2, 3 }, firmware);
            Assert.Equal(new byte[] { 7, 7 }, file);
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
        }

        [Fact]
        public async Task Device_uploads_log_lines_and_a_debug_log()
        {
            // Log lines are semicolon separated: "2020-01-02;03:04:05;anna;started;ok\t" yields
            // UserId "anna" and Message "started;ok", which keeps the later semicolons and drops
            // the trailing tab; the broken and empty lines are left out, so one entry is
            // forwarded.
            await Ok(HttpMethod.Post, "api/logs/v1/indicator/IND-1", new { FileId = "log1", Position = 2, Log = new[] { "2020-01-02;03:04:05;anna;started;ok\t", "broken line", "" } });
            // A debug log is forwarded as raw bytes, unchanged.
            var debug = await Send(HttpMethod.Post, "api/logs/v1/debug/IND-1/d1", new ByteArrayContent(new byte[] { 0, 9, 8 }));

            var log = host.Sent("POST", Ralvo + "logs/indicator/IND-1");
            Assert.Equal(("log1", 2), ((string)log["FileId"], (int)log["Position"]));
            var entry = Assert.Single(log["Log"]);
            Assert.Equal(("anna", "started;ok"), ((string)entry["UserId"], (string)entry["Message"]));
            Assert.True(debug.IsSuccessStatusCode);
            Assert.Equal(new byte[] { 0, 9, 8 }, host.Body("POST", Ralvo + "logs/debug/IND-1/d1"));
        }

        [Fact]
        public async Task Device_downloads_library_files_and_posts_its_library_heads()
        {
            host.Answers["GET /MeasurementService/api/libraries/L1/3/spectra"] = ("application/octet-stream", Encoding.UTF8.GetBytes("SPECTRA"));
            host.Answers["GET /MeasurementService/api/libraries/L1/3/substance"] = ("application/octet-stream", Encoding.UTF8.GetBytes("SUBSTANCES"));

            var spectra = await Ok(HttpMethod.Get, "api/libraries/v1/L1/3/spectra");
            // The language query is forwarded to MeasurementService as indicatorLanguage.
            var substances = await Ok(HttpMethod.Get, "api/libraries/v1/L1/3/substance?language=zh");
            // Library heads go to IndicatorService's indicatorLibraries update route with the
            // "lib:" prefix taken off, so "lib:L1" version 3 becomes LibraryId "L1" with
            // LibraryVersion 3.
            await Ok(HttpMethod.Post, "api/libraries/v1/spectra/heads", new { IndicatorId = "IND-1", SpectralDbs = new[] { new { DbId = "lib:L1", DbVersion = 3 } } });

            Assert.Equal(("SPECTRA", "SUBSTANCES"), (spectra, substances));
            Assert.Contains("indicatorLanguage=zh", host.Calls.Last(c => c.Path.Contains("/substance")).Path);
            var head = Assert.Single(host.Sent("POST", Ralvo + "indicatorLibraries/indicator/IND-1/update"));
            Assert.Equal(("L1", 3), ((string)head["LibraryId"], (int)head["LibraryVersion"]));
        }

        [Fact]
        public async Task Measurements_are_stored_with_their_raw_data_and_an_invalid_item_is_refused_by_index()
        {
            // The indicator record supplies the serial number stored with each measurement, and
            // the blob store accepts the raw data post.
            host.Json("GET " + Ralvo + "indicators/IND-1", new { SerialNumber = "SN-1" });
            host.Json("POST /BlobRepositoryService/api/blobs/data/DefaultTenant/measurement/mea:E1/rawdata", true);
            var measurement = new
            {
                ResultEntry = new
                {
                    EntryId = "mea:E1", EntryVersion = 1,
                    Context = new { EntryInstrumentId = "IND-1", EntryTime = new { EntryTimeLocal = "2020-01-02T04:04:05", EntryTimeUtc = "2020-01-02T03:04:05" } },
                    EntryCompoundInfo = new { EntryName = "water" }, Result = new { }, Sensor = new { }, Spectra = new { SessionNumber = 5 }
                },
                SubstanceInformations = new object[0]
            };

            // The second item carries only ResultEntry; the gateway answers 400 with its index, 1,
            // under keys, yet still stores the first item.
            var response = await Send(HttpMethod.Post, "api/measurements/v1", new StringContent(
                JToken.FromObject(new { Measurements = new object[] { measurement, new { ResultEntry = measurement.ResultEntry } } }).ToString(), Encoding.UTF8, "application/json"));

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal(new[] { 1 }, JObject.Parse(await response.Content.ReadAsStringAsync())["keys"].ToObject<int[]>());
            var stored = Assert.Single(host.Sent("POST", "/MeasurementService/api/measurements")["Measurements"]);
            // "mea:E1" is stored as Id "E1" together with the device id and the serial number from
            // the indicator record.
            Assert.Equal(("E1", "IND-1", "SN-1"), ((string)stored["ResultEntry"]["Id"], (string)stored["ResultEntry"]["DeviceId"], (string)stored["ResultEntry"]["DeviceSerialNumber"]));
            var blob = host.Body("POST", "/BlobRepositoryService/api/blobs/data/DefaultTenant/measurement/mea:E1/rawdata");
            // The raw data blob is the measurement JSON encoded as UTF-16, and it still carries
            // the prefixed EntryId.
            Assert.Equal("mea:E1", (string)JObject.Parse(Encoding.Unicode.GetString(blob))["ResultEntry"]["EntryId"]);
        }
    }
}
