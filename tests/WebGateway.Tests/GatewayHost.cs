using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using AuditLogService.Dto;
using AuditLogService.Services;
using Autofac;
using Common.Tests;
using DorriNo.Common.Web.Owin.Middleware.Private;
using EventService.Client;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebAppGatewayApi;

namespace WebGateway.Tests
{
    /// <summary>
    /// The gateway as its Startup joins it (WebApiConfig, AutofacConfig, MapperConfig, EventConfig; not SwaggerConfig, whose
    /// HostingEnvironment call turns Mono's configuration to a Web.config this test has not) on a free port; the sign-in, billing and content stand-ins in-process; one listener recording the calls that reach the other
    /// back ends (each under its own base path) and keeping blobs; an SMTP listener keeping the mails; and a listener at
    /// the ConfigurationService address of App.config serving the service URLs.
    /// </summary>
    public sealed class GatewayHost : IDisposable
    {
        public const string ConfigUrl = "http://localhost:29092/";
        public const int SmtpPort = 29025;

        public readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();
        public readonly BlockingCollection<string> Mails = new BlockingCollection<string>();
        public readonly string Url = $"http://localhost:{LocalServer.FreePort()}/";
        private readonly ConcurrentDictionary<string, byte[]> blobs = new ConcurrentDictionary<string, byte[]>();
        private readonly TcpListener smtp = new TcpListener(IPAddress.IPv6Any, SmtpPort);
        private readonly LocalServer backEnds;
        private readonly List<IDisposable> hosts = new List<IDisposable>();
        /// <summary>The last case report the gateway sent to CaseReportService as an update.</summary>
        public string CaseReportUpdate;
        private string imageCapture = "{\"Id\":\"ic1\",\"CaptureHeight\":{\"Value\":0.33},\"Current\":{\"Value\":0.002}}";

        public GatewayHost()
        {
            var authorizationUrl = $"http://localhost:{LocalServer.FreePort()}/";
            var tenantUrl = $"http://localhost:{LocalServer.FreePort()}/";
            hosts.Add(AuthorizationService.Program.Start(authorizationUrl));
            hosts.Add(TenantService.Program.Start(tenantUrl));
            var contentUrl = $"http://localhost:{LocalServer.FreePort()}/";
            hosts.Add(ContentServer.Program.Start(contentUrl));
            backEnds = new LocalServer(Answer);
            var b = backEnds.Url;
            var properties = new Dictionary<string, string>
            {
                ["Services/AuthorizationServiceUrl"] = authorizationUrl, ["Services/TenantServiceUrl"] = tenantUrl,
                ["Services/RalvoRixUrl"] = b + "IndicatorService", ["Services/MeasurementServiceUrl"] = b + "MeasurementService",
                ["Services/BlobRepositoryServiceUrl"] = b + "BlobRepositoryService", ["Services/CaseReportServiceUrl"] = b + "CaseReportService",
                ["Services/AuditLogServiceUrl"] = b + "AuditLogService", ["Services/WindowsLogServiceURL"] = b + "WindowsLog",
                ["Services/WindowsAuthorizationServiceUrl"] = b + "WindowsUsers", ["Services/DatabaseBackupServiceUrl"] = b + "DatabaseBackupService",
                ["Services/EventServiceUrl"] = b + "EventService", ["Services/DefaultMediaType"] = "application/json", ["Content/WpServerUrl"] = contentUrl,
                ["Mail/Host"] = "localhost", ["Web/Url"] = "http://web.example", ["WebAppGateway/Url"] = Url.TrimEnd('/'),
            };
            hosts.Add(new LocalServer(ConfigUrl, LocalServer.Properties(properties)));
            smtp.Server.DualMode = true;
            smtp.Start();
            Task.Run(ServeSmtp);

            AppProperties.Instance = new AppProperties();
            var httpConfiguration = new HttpConfiguration();
            WebApiConfig.Register(httpConfiguration);
            hosts.Add(WebApp.Start(new StartOptions(Url), app =>
            {
                // No Redis here: cipher tokens are remembered in the registered dictionary cache, as in the standalone.
                var container = AutofacConfig.Register(app, AppProperties.Instance, httpConfiguration,
                    builder => builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces());
                MapperConfig.Configure();
                EventConfig.Configure(app, AppProperties.Instance, container.Resolve<IEventClient>());
            }));
        }

        /// <summary>A client of the gateway, signed in as the user (or anonymous).</summary>
        public async Task<HttpClient> Client(string user = null)
        {
            var client = new HttpClient { BaseAddress = new Uri(Url) };
            if (user != null)
            {
                var login = await client.PostAsync("api/user/login", Json(new { User = user, Password = user }));
                Assert(login.IsSuccessStatusCode, "login " + user);
                var token = (string)JObject.Parse(await login.Content.ReadAsStringAsync())["authenticationInfo"]["token"];
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return client;
        }

        /// <summary>
        /// The audit log service (AuditLogService) as its AutofacConfig joins it, at the back ends' audit address in place of their
        /// stand-in until disposed; its default connection (App.config) is a new database from schema/AuditLog.sql.
        /// </summary>
        public sealed class AuditLog : IDisposable
        {
            private readonly IContainer container;
            private readonly IDisposable web;

            public AuditLog(string url)
            {
                Data.Tests.SchemaDatabase.Create(ConfigurationManager.ConnectionStrings["DatabaseConnectionString"].ConnectionString, "AuditLog");
                var builder = new ContainerBuilder();
                global::AuditLogService.AutofacConfig.Register(builder, new global::AuditLogService.AppProperties());
                // No Redis here: cipher tokens are remembered in the registered dictionary cache, as in the standalone.
                builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces();
                container = builder.Build();
                web = WebApp.Start(new StartOptions(url), app =>
                {
                    var config = new HttpConfiguration();
                    global::AuditLogService.WebApiConfig.Register(config);
                    global::AuditLogService.AutofacConfig.Use(app, config, container);
                });
            }

            /// <summary>The stored entries, read as a request without a tenant reads them.</summary>
            public IList<EntryDto> Entries()
            {
                using (var request = container.BeginLifetimeScope("AutofacWebRequest"))
                    return request.Resolve<IAuditLogService>().GetEntries();
            }

            public void Dispose()
            {
                web.Dispose();
                container.Dispose();
            }
        }

        public AuditLog RealAuditLog() => new AuditLog(backEnds.Url + "AuditLogService");

        public static StringContent Json(object value) => new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");

        public bool Called(string call) => Calls.Any(c => c.StartsWith(call));

        /// <summary>Whether the call reaches a back end within five seconds (some are sent without waiting).</summary>
        public async Task<bool> Reached(string call)
        {
            for (var i = 0; i < 50 && !Called(call); i++) await Task.Delay(100);
            return Called(call);
        }

        /// <summary>Back ends: blobs and image capture ic1 are kept; audit entries added; a library lib1 with two licensed items, adding to it adds licensed item a; everything else answers null.</summary>
        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath;
            Calls.Enqueue(request.HttpMethod + " " + request.Url.PathAndQuery);
            if (path.StartsWith("/BlobRepositoryService/api/blobs/data/"))
            {
                byte[] blob;
                if (request.HttpMethod == "POST")
                {
                    blobs[path] = LocalServer.ReadBody(request);
                    LocalServer.WriteJson(response, 200, "true");
                }
                else if (blobs.TryGetValue(path, out blob))
                    LocalServer.Write(response, 200, "application/octet-stream", blob);
                else
                    response.StatusCode = 404;
            }
            else if (path == "/AuditLogService/api/auditLog/entry")
                LocalServer.WriteJson(response, 200, "{\"Entry\":{}}");
            else if (path == "/MeasurementService/api/libraries/lib1/1")
                LocalServer.WriteJson(response, 200, "{\"Id\":\"lib1\",\"Version\":1,\"Title\":\"Library one\"}");
            else if (path == "/MeasurementService/api/libraries/lib1/1/licensedItems")
                LocalServer.WriteJson(response, 200, "{\"LicencedItemIdList\":[\"a\",\"b\"]}");
            else if (path == "/MeasurementService/api/libraries/lib1/items")
                LocalServer.WriteJson(response, 200, "{\"ItemIds\":[\"a\"],\"LicensedItemIds\":[\"a\"]}");
            else if (path == "/MeasurementService/api/imageCapture" && request.HttpMethod == "PUT")
            {
                imageCapture = Encoding.UTF8.GetString(LocalServer.ReadBody(request));
                response.StatusCode = 204;
            }
            else if (path == "/MeasurementService/api/imageCapture/ic1")
                LocalServer.WriteJson(response, 200, imageCapture);
            else if (path.StartsWith("/CaseReportService/api/caseReport/cr1"))
                LocalServer.WriteJson(response, 200, "{\"Id\":\"cr1\",\"Version\":2,\"Items\":[{\"ItemType\":0,\"ItemValue\":\"m1\",\"Version\":3}]}");
            else if (path == "/CaseReportService/api/caseReport" && request.HttpMethod == "PUT")
            {
                CaseReportUpdate = Encoding.UTF8.GetString(LocalServer.ReadBody(request));
                LocalServer.WriteJson(response, 200, "{\"Id\":\"cr1\",\"Version\":3}");
            }
            else
                LocalServer.WriteJson(response, 200, "null");
        }

        /// <summary>Enough SMTP for one message per connection; each message's data is kept.</summary>
        private async Task ServeSmtp()
        {
            while (true)
            {
                TcpClient connection;
                try { connection = await smtp.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                using (connection)
                using (var reader = new StreamReader(connection.GetStream()))
                using (var writer = new StreamWriter(connection.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                {
                    writer.WriteLine("220 localhost");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var verb = line.Split(' ')[0].ToUpperInvariant();
                        if (verb == "DATA")
                        {
                            writer.WriteLine("354 go on");
                            var data = new StringBuilder();
                            while ((line = reader.ReadLine()) != ".") data.AppendLine(line);
                            Mails.Add(data.ToString());
                        }
                        writer.WriteLine(verb == "QUIT" ? "221 bye" : "250 OK");
                        if (verb == "QUIT") break;
                    }
                }
            }
        }

        private static void Assert(bool condition, string what)
        {
            if (!condition) throw new InvalidOperationException(what + " failed");
        }

        public void Dispose()
        {
            hosts.ForEach(h => h.Dispose());
            backEnds.Dispose();
            smtp.Stop();
        }
    }
}
