/*
 * Runs the indicator service in-process over OWIN, with real tenant and master databases and local
 * HTTP listeners for the authorization, tenant, configuration, blob and event endpoints, then
 * drives it through the typed client interfaces. xUnit builds IndicatorHost once for
 * IndicatorTests and shares it with every test, so Blobs, Events, commands and database rows pile
 * up across tests, and each test uses its own indicator id. Api<T> opens a fresh request scope per
 * call, sets the bearer token and returns a client aimed at BaseUrl. Dispose stops the web app
 * first, then the services and listeners in the order they started.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Common.Tests;
using DorriNo.Common.Client;
using DorriNo.Common.Token;
using DorriNo.Common.Web.Owin.Middleware.Private;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalvoRix;
using RalvoRix.Client;
using RalvoRix.Dto;
using Xunit;

namespace Indicator.Tests
{
    /// <summary>
    /// The IndicatorService as its Startup joins it (WebApiConfig, AutofacConfig Register/Use, MapperConfig) on a free port,
    /// with the authorization and tenant stand-ins in-process, its own tenant database (Indicator.sql + AuditLog.sql) and master
    /// database (IndicatorMaster.sql), and local listeners for the ConfigurationService (at App.config's URL), the blob
    /// service and the event service that keep what they get.
    /// </summary>
    public sealed class IndicatorHost : IDisposable
    {
        /// <summary>
        /// The configuration listener uses this fixed address rather than a free port, because it
        /// must match the configuration service URL the service under test is set up with.
        /// </summary>
        public const string ConfigUrl = "http://localhost:28084/";
        public static readonly string Database = Data.Tests.SchemaDatabase.ConnectionString("dorrino_indicator_tests");
        /// <summary>
        /// Separate database for the service's own master data, handed over through the
        /// ReadDatabaseConnectionString and WriteDatabaseConnectionString properties.
        /// </summary>
        public static readonly string MasterDatabase = Data.Tests.SchemaDatabase.ConnectionString("dorrino_indicator_master_tests");

        /// <summary>
        /// Keyed by the unescaped path after "/api/blobs/data/"; tests may also seed entries
        /// directly before the service reads them.
        /// </summary>
        public readonly ConcurrentDictionary<string, byte[]> Blobs = new ConcurrentDictionary<string, byte[]>();
        /// <summary>
        /// Concurrent because listener callbacks enqueue while test code enumerates; events stay
        /// for the whole class, so tests filter by their own indicator id.
        /// </summary>
        public readonly ConcurrentQueue<JObject> Events = new ConcurrentQueue<JObject>();
        /// <summary>
        /// Everything the host started, disposed in list order.
        /// </summary>
        private readonly List<IDisposable> parts = new List<IDisposable>();
        private readonly IContainer container;

        public IndicatorHost()
        {
            // Both databases are built from their scripts before any service starts that could
            // connect to them.
            Data.Tests.SchemaDatabase.Create(Database, "Indicator", "AuditLog");
            Data.Tests.SchemaDatabase.Create(MasterDatabase, "IndicatorMaster");
            // Both ports are picked up front because their URLs go into the configuration
            // properties and into the service starts below.
            string authorizationUrl = $"http://localhost:{LocalServer.FreePort()}/", tenantUrl = $"http://localhost:{LocalServer.FreePort()}/";
            parts.Add(AuthorizationService.Program.Start(authorizationUrl));
            parts.Add(TenantService.Program.Start(tenantUrl));
            // Runs after the tenant service starts, so whatever tenant the indicator service
            // resolves reads and writes the test tenant database.
            TenantService.Program.Tenants.ForEach(t => { t.SqlConnectionRead = Database; t.SqlConnectionWrite = Database; });
            var blobs = new LocalServer(AnswerBlob);
            // Each posted body is decoded as UTF-8 JSON and queued; a body that isn't valid JSON
            // throws inside the callback and is not queued.
            var events = new LocalServer((request, response) => Events.Enqueue(JObject.Parse(Encoding.UTF8.GetString(LocalServer.ReadBody(request)))));
            // OnlineTimeSeconds is 2 so the offline test sees its event well within its 10 s poll;
            // the password matches the one Connect sends, and DefaultTenant is the "local" the
            // first test expects back.
            var properties = new Dictionary<string, string>
            {
                ["Services/AuthorizationServiceUrl.Internal"] = authorizationUrl,
                ["Services/TenantServiceUrl.Internal"] = tenantUrl,
                ["Services/BlobRepositoryServiceUrl"] = blobs.Url,
                ["Services/EventServiceUrl"] = events.Url,
                ["Environment/ServerId"] = "test-server",
                ["RalvoRix/IndicatorPassword"] = "indicator",
                ["RalvoRix/DefaultTenant"] = "local",
                ["RalvoRix/OnlineTimeSeconds"] = "2",
                ["RalvoRix/ReadDatabaseConnectionString"] = MasterDatabase,
                ["RalvoRix/WriteDatabaseConnectionString"] = MasterDatabase,
            };
            // The configuration listener starts only after the blob and event listeners exist,
            // because it serves their URLs.
            parts.AddRange(new IDisposable[] { blobs, events, new LocalServer(ConfigUrl, LocalServer.Properties(properties)) });

            var builder = new ContainerBuilder();
            // A fresh static instance is set before Register receives it, so code reading
            // AppProperties.Instance and the registrations share one object.
            AppProperties.Instance = new AppProperties();
            AutofacConfig.Register(builder, AppProperties.Instance);
            // No Redis here: cipher tokens are remembered in the registered dictionary cache, as in the standalone.
            builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces();
            // One container serves both the web app and every client scope that Api<T> opens.
            container = builder.Build();
            MapperConfig.Configure();

            // The service gets its own free port, separate from the listeners.
            BaseUrl = $"http://localhost:{LocalServer.FreePort()}/";
            // Inserted at index 0 so Dispose stops the web app before the services and listeners
            // it calls.
            parts.Insert(0, WebApp.Start(new StartOptions(BaseUrl), app =>
            {
                var config = new HttpConfiguration();
                WebApiConfig.Register(config);
                AutofacConfig.Use(app, config, container);
            }));
            // Only the authorization service has to be up; this token is the default for Api<T>,
            // so admin-made records carry "admin" as creator.
            AdminToken = JObject.Parse(new WebClient().DownloadString(authorizationUrl + "api/authentication/authenticate/admin?password=admin"))["Token"].ToString();
        }

        public string BaseUrl { get; }
        public string AdminToken { get; }

        /// <summary>The project's client (RalvoRix.Client) as a caller holds it, with the given bearer token.</summary>
        public T Api<T>(string token = null)
        {
            // The "AutofacWebRequest" tag lets per-request registrations resolve outside a real
            // web request.
            var scope = container.BeginLifetimeScope("AutofacWebRequest");
            // Only null falls back to the admin token; an empty string is kept as is.
            scope.Resolve<IUserContext>().Token = token ?? AdminToken;
            return RestHttpClient.GetClient<T>(scope, BaseUrl, "application/json");
        }

        private void AnswerBlob(HttpListenerRequest request, HttpListenerResponse response)
        {
            // The fixed prefix is cut from the decoded path, e.g.
            // "/api/blobs/data/Default/file/docs/manual.txt" gives the key
            // "Default/file/docs/manual.txt".
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath).Substring("/api/blobs/data/".Length);
            // POST stores or overwrites the key and answers JSON true; any other method reads,
            // answering 404 when the key is absent.
            if (request.HttpMethod == "POST")
            {
                Blobs[path] = LocalServer.ReadBody(request);
                LocalServer.WriteJson(response, 200, "true");
            }
            else if (Blobs.TryGetValue(path, out var blob))
                LocalServer.Write(response, 200, "application/octet-stream", blob);
            else
                response.StatusCode = 404;
        }

        /// <summary>
        /// Runs in list order, so the web app stops before the listeners and services it depends
        /// on.
        /// </summary>
        public void Dispose() => parts.ForEach(p => p.Dispose());
    }

    /// <summary>
    /// Every test shares one host, so each works with distinct indicator ids.
    /// </summary>
    public class IndicatorTests : IClassFixture<IndicatorHost>
    {
        private readonly IndicatorHost host;

        public IndicatorTests(IndicatorHost host)
        {
            this.host = host;
        }

        /// <summary>The indicator signs in (its user is made at the authorization service on first use) and sends a heartbeat.</summary>
        private async Task<(string Token, DynamicHeartbeatResponseDto Response)> Connect(string indicatorId)
        {
            // Signing in with an unknown id works because the indicator's user is made on first
            // authentication; the token then authorizes the heartbeat.
            var login = await host.Api<IIndicatorAuthenticationApi>().Authenticate(indicatorId, "indicator");
            // The serial number is "SN-" plus the id, which the first test reads back.
            var response = await host.Api<IHeartbeatApi>(login.Token).Heartbeat(new HeartbeatDto
            {
                IndicatorId = indicatorId, SerialNumber = "SN-" + indicatorId, PairedServerId = "test-server", SoftwareVersion = "1.0.0",
                Timestamp = DateTime.UtcNow, ServerTimestamp = DateTime.UtcNow
            });
            return (login.Token, response);
        }

        [Fact]
        public async Task An_indicator_signs_in_and_its_first_heartbeat_registers_it_and_returns_its_pending_commands()
        {
            var (token, response) = await Connect("ind-first");

            Assert.Equal("local", (await host.Api<IIndicatorAuthenticationApi>().Authenticate("ind-first", "indicator")).TenantId);
            // A first heartbeat yields exactly these four pending commands in this order; each
            // arrives as JSON and is converted to IndicatorCommandDto to read its type.
            Assert.Equal(new[] { "ConfigFromDevice", "MeasurementHeadsFromDevice", "GetActiveMeasurementHead", "LibraryHeadsFromDevice" },
                response.Commands.Select(c => c.ToObject<IndicatorCommandDto>().Type.ToString()));
            // The stored heartbeat can be read back with the indicator's own token.
            Assert.Equal("SN-ind-first", (await host.Api<IHeartbeatApi>(token).GetHeartBeat("ind-first")).SerialNumber);
            // Only a non-OK status is required for a wrong password, not a particular code.
            var wrong = await Assert.ThrowsAsync<HttpResponseException>(() => host.Api<IIndicatorAuthenticationApi>().Authenticate("ind-first", "wrong"));
            Assert.NotEqual(HttpStatusCode.OK, wrong.Response.StatusCode);
        }

        [Fact]
        public async Task The_heartbeat_timer_sends_the_offline_event_when_no_heartbeat_follows()
        {
            await Connect("ind-offline");

            // Matches events whose ItemData string holds the quoted id and the flag; bool.ToString
            // gives "False", lowered to "false", so false looks for "\"isOnline\":false"; events
            // without ItemData cast to null and don't match.
            Func<bool, bool> sent = online => host.Events.Any(e => (string)e["ItemData"] is string data && data.Contains("\"ind-offline\"") && data.Contains($"\"isOnline\":{online.ToString().ToLower()}"));
            // Polls up to 100 times at 100 ms, at most 10 s, well beyond the 2 s online time.
            for (var i = 0; i < 100 && !sent(false); i++)
                await Task.Delay(100);
            // Both the online and the later offline event must have been sent for this indicator.
            Assert.True(sent(true));
            Assert.True(sent(false));
        }

        [Fact]
        public async Task A_command_is_created_then_updated_by_the_device()
        {
            var (token, _) = await Connect("ind-cmd");
            var commands = host.Api<ICommandApi>();

            await commands.Post(new NewIndicatorCommandDto { Indicators = new[] { "ind-cmd" }, Type = IndicatorCommandType.RebootDevice, IdList = new List<string>() });
            var created = (await commands.Get("ind-cmd", null, null, 1)).Single();
            await host.Api<ICommandApi>(token).UpdateCommandStatus(created.Id, new UpdateIndicatorCommandDto { Status = IndicatorCommandStatus.Processing, DebugInfo = "rebooting" });

            // A new command starts in status New.
            Assert.Equal((IndicatorCommandType.RebootDevice, IndicatorCommandStatus.New), (created.Type, created.Status));
            // After the device update, exactly one of this indicator's commands is in Processing,
            // and it is the same command carrying the device's debug info.
            var updated = Assert.Single(await commands.Get("ind-cmd", IndicatorCommandStatus.Processing));
            Assert.Equal((created.Id, "rebooting"), (updated.Id, updated.DebugInfo));
            // The indicator's command sync status follows the command in Processing.
            Assert.Equal(SyncStatus.Processing, await commands.GetCommandSyncStatus("ind-cmd"));
        }

        [Fact]
        public async Task Settings_from_the_device_are_read_back_and_a_users_change_waits_for_synchronisation()
        {
            var (token, _) = await Connect("ind-set");
            // Settings posted with the indicator's token count as coming from the device, so they
            // read back as Synced.
            await host.Api<IConfigurationApi>(token).Post(new IndicatorConfigurationDto
            {
                IndicatorId = "ind-set", Timestamp = DateTime.UtcNow,
                Settings = new SettingsDto { locale = "sv-SE", users = new List<IndicatorUserDto>(), network = new SettingsNetworkDto { ipAddress = "10.0.0.7", wlan = new SettingsNetworkWlanDto { ssid = "lab" } } },
                DeviceInfo = new DeviceInfoDto { MacAddress = "00:11:22:33:44:55" }
            });
            var configurations = host.Api<IConfigurationApi>();

            var read = await configurations.Get("ind-set");
            Assert.Equal(("sv-SE", SyncStatus.Synced, "00:11:22:33:44:55"), (read.Settings.locale, read.Settings.SyncStatus, read.DeviceInfo.MacAddress));
            Assert.Equal(("10.0.0.7", "lab"), (read.Settings.network.ipAddress, read.Settings.network.wlan.ssid));
            // A change posted with the admin token counts as a user's change and becomes
            // NotSynced.
            await configurations.Post("ind-set", new SettingsDto { locale = "en-GB", users = new List<IndicatorUserDto>() });
            Assert.Equal(("en-GB", SyncStatus.NotSynced), ((await configurations.GetSettings("ind-set")).locale, (await configurations.GetSettings("ind-set")).SyncStatus));
            await configurations.Synchronize("ind-set");
            // Synchronize moves the settings to Pending and queues a ConfigToDevice command in
            // status New.
            Assert.Equal(SyncStatus.Pending, (await configurations.GetSettings("ind-set")).SyncStatus);
            Assert.Contains(await host.Api<ICommandApi>().Get("ind-set", IndicatorCommandStatus.New), c => c.Type == IndicatorCommandType.ConfigToDevice);
        }

        [Fact]
        public async Task Firmware_is_uploaded_listed_and_required_for_an_older_version()
        {
            var firmware = host.Api<IFirmwareApi>();

            await firmware.AddFirmware(new FirmwareWithFileDto { Version = "7.1.0", FileName = "fw-7.1.0.bin", FileBytesAsBase64 = Convert.ToBase64String(new byte[] { 1, 2, 3 }) });
            // 7.2.0 depends on 7.1.0 and carries no file bytes.
            await firmware.AddFirmware(new FirmwareWithFileDto { Version = "7.2.0", DependantVersion = "7.1.0", FileName = "fw-7.2.0.bin" });

            // Both versions above 7.0.0 are listed, newest first.
            Assert.Equal(new[] { "7.2.0", "7.1.0" }, (await firmware.GetFirmwares("7.0.0")).Select(f => f.Version));
            Assert.Equal(new[] { "7.1.0", "7.2.0" }, (await firmware.GetRequired("7.2.0", "7.0.5")).Select(f => f.Version));
            Assert.Equal(new[] { "7.2.0" }, (await firmware.GetRequired("7.2.0", "7.1.0")).Select(f => f.Version));
            // The file id is "fw:" plus the version, and the bytes come back unchanged.
            Assert.Equal(new byte[] { 1, 2, 3 }, await (await firmware.GetFirmwareFile("fw:7.1.0")).Content.ReadAsByteArrayAsync());
            // A version with no stored firmware: nothing is required to reach it, and its file is not found.
            Assert.Empty(await firmware.GetRequired("7.9.0", "7.1.0"));
            Assert.Equal(HttpStatusCode.NotFound, (await Assert.ThrowsAsync<HttpResponseException>(() => firmware.GetFirmwareFile("fw:7.9.0"))).Response.StatusCode);
        }

        [Fact]
        public async Task Device_log_lines_are_stored_in_order()
        {
            var (token, _) = await Connect("ind-log");
            var logs = host.Api<ILogApi>(token);

            // Entries are numbered across posts in arrival order, 1 and 2 from the first post and
            // 3 from the second, so the index does not come from Position.
            await logs.Post("ind-log", new NewLogDto { FileId = "f1", Position = 10, Log = new List<LogEntryDto> { new LogEntryDto { Message = "one" }, new LogEntryDto { Message = "two" } } });
            await logs.Post("ind-log", new NewLogDto { FileId = "f1", Position = 20, Log = new List<LogEntryDto> { new LogEntryDto { Message = "three" } } });

            Assert.Equal(new[] { (1, "one"), (2, "two"), (3, "three") }, (await logs.Get("ind-log")).Select(l => (l.Index, l.Message)));
            // An indicator with no logs answers 404, not an empty list.
            var unknown = await Assert.ThrowsAsync<HttpResponseException>(() => logs.Get("ind-unknown"));
            Assert.Equal(HttpStatusCode.NotFound, unknown.Response.StatusCode);
        }

        [Fact]
        public async Task A_settings_template_is_saved_listed_and_deleted()
        {
            var templates = host.Api<ISettingsTemplateApi>();

            await templates.Post(new SettingsTemplateDto { TemplateName = "lab", locale = "de-DE", users = new List<IndicatorUserDto>() });
            Assert.Contains(await templates.GetTemplates(), t => t.TemplateName == "lab" && t.locale == "de-DE");
            // The creator is "admin" because Api<T> defaulted to the admin token.
            Assert.Equal("admin", (await templates.GetTemplate("lab")).CreatedBy);
            await templates.DeleteTemplate("lab");

            Assert.DoesNotContain(await templates.GetTemplates(), t => t.TemplateName == "lab");
            var gone = await Assert.ThrowsAsync<HttpResponseException>(() => templates.GetTemplate("lab"));
            Assert.Equal(HttpStatusCode.NotFound, gone.Response.StatusCode);
        }

        [Fact]
        public async Task Libraries_are_sent_to_an_indicator_as_a_library_command()
        {
            await Connect("ind-lib");

            // "lib1/3" is split at the slash into library "lib1" and version 3.
            await host.Api<IIndicatorLibraryApi>().SendToIndicator(new LibrariesToIndicatorDto { IndicatorIds = new[] { "ind-lib" }, LibraryIds = new[] { "lib1/3" } });

            var library = Assert.Single(await host.Api<IIndicatorLibraryApi>().GetByIndicator("ind-lib"));
            Assert.Equal(("lib1", 3, IndicatorLibraryState.New), (library.LibraryId, library.LibraryVersion, library.State));
            // The send also queues one LibraryToDevice command in status New with the same id
            // list.
            var command = Assert.Single(await host.Api<ICommandApi>().Get("ind-lib", IndicatorCommandStatus.New), c => c.Type == IndicatorCommandType.LibraryToDevice);
            Assert.Equal(new[] { "lib1/3" }, command.IdList);
        }

        [Fact]
        public async Task A_factory_calibration_is_stored_and_read_and_a_later_one_without_data_is_refused()
        {
            var calibrations = host.Api<IFactoryCalibrationApi>();
            // A fixed UTC time keeps the ticks exact for both the comparison and the blob key.
            var time = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);

            await calibrations.Post("ind-cal", new IndicatorFactoryCalibrationDto { CalibrationTime = time, Data = "calibration data" });
            var read = await calibrations.Get("ind-cal");

            Assert.Equal(("calibration data", time.Ticks), (read.Data, read.CalibrationTime.Ticks));
            // The calibration data is also stored as a blob keyed by indicator and calibration
            // ticks.
            Assert.True(host.Blobs.ContainsKey($"Default/factorycalibration/ind-cal/{time.Ticks}"));
            // A later calibration without data answers 400 and leaves the stored one in place.
            var refused = await Assert.ThrowsAsync<HttpResponseException>(() => calibrations.Post("ind-cal", new IndicatorFactoryCalibrationDto { CalibrationTime = time.AddDays(1) }));
            Assert.Equal(HttpStatusCode.BadRequest, refused.Response.StatusCode);
            Assert.Equal("calibration data", (await calibrations.Get("ind-cal")).Data);
        }

        [Fact]
        public async Task A_file_is_stored_and_read()
        {
            var files = host.Api<IFileApi>();
            // Seeded before the file is added, because reading the file fetches its content from
            // this blob key.
            host.Blobs["Default/file/docs/manual.txt"] = Encoding.UTF8.GetBytes("manual");

            await files.AddFile(new FileDto { Path = "docs/manual.txt" });
            var file = Assert.Single(await files.GetFiles(), f => f.Path == "docs/manual.txt");

            Assert.Equal("manual", await (await files.Get(file.Id)).Content.ReadAsStringAsync());
            // An id not in the file table gives 404.
            var missing = await Assert.ThrowsAsync<HttpResponseException>(() => files.Get(99999));
            Assert.Equal(HttpStatusCode.NotFound, missing.Response.StatusCode);
        }
    }
}
