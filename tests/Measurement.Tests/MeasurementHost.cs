/*
 * Hosts the measurement service for tests and gives them helpers: Send and Send<T> call its API
 * with an admin bearer token, Call waits for a request recorded by the listener, Scalar queries
 * the local tenant's database, and Context builds a MeasurementDbContext. The constructor creates
 * the two schema databases, starts the sign-in and tenant services, repoints every tenant's
 * connection strings and builds the Autofac container, and only then starts the OWIN host and
 * signs in. Answer serves the other services from the shared Blobs and Calls collections, and
 * SpectrumBlob with Jcamp gives tests a stored spectrum in the service's own format.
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
using DorriNo.Common.Compression;
using DorriNo.Common.Db;
using DorriNo.Common.Token;
using DorriNo.Common.Web.Owin.Middleware.Private;
using MeasurementService;
using MeasurementService.Db.Data;
using MeasurementService.Models;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using TenantService.Dto;

namespace Measurement.Tests
{
    /// <summary>
    /// The measurement service as its Startup joins it (WebApiConfig, AutofacConfig Register/Use, MapperConfig), on a
    /// free port, with the authorization and tenant stand-ins in-process. Tenant "local" gets a database made from
    /// schema/Measurement.sql and AuditLog.sql, the spec store tenant one from Measurement.sql. A listener at the
    /// ConfigurationService address of App.config answers the property calls and stands in for the blob, event and
    /// indicator services: it keeps blobs per repository and records every other call.
    /// </summary>
    public sealed class MeasurementHost : IDisposable
    {
        /// <summary>
        /// Fixed to the ConfigurationService address in App.config; the service also gets its blob,
        /// event and IndicatorService URLs from here, and they point back at this listener.
        /// </summary>
        public const string ServicesUrl = "http://localhost:28085/";
        /// <summary>
        /// Two test databases: the local tenant's, which also holds the audit log, and the one
        /// every other tenant uses.
        /// </summary>
        public static readonly string Database = Data.Tests.SchemaDatabase.ConnectionString("dorrino_measurement_tests");
        public static readonly string SpecStore = Data.Tests.SchemaDatabase.ConnectionString("dorrino_measurement_specstore_tests");
        /// <summary>
        /// Joined with '|' so it can be a constant, and JcampLines splits it back into lines; its
        /// one data line "500 1 2 3" gives Y values 1, 2 and 3 at X 500, 510 and 520, from FIRSTX
        /// 500 and DELTAX 10.
        /// </summary>
        public const string Jcamp = "##TITLE=t|##XUNITS=1/CM|##YUNITS=COUNTS|##FIRSTX=500|##LASTX=520|##DELTAX=10|##XYDATA=(X++(Y..Y))|500 1 2 3|##END=";

        public readonly ConcurrentDictionary<string, byte[]> Blobs = new ConcurrentDictionary<string, byte[]>();
        public readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();
        private readonly string authorizationUrl = $"http://localhost:{LocalServer.FreePort()}/";
        private readonly string tenantUrl = $"http://localhost:{LocalServer.FreePort()}/";
        private readonly LocalServer services;
        private readonly IDisposable authorization, tenant, host;

        public MeasurementHost()
        {
            // The databases are created before any service starts.
            Data.Tests.SchemaDatabase.Create(Database, "Measurement", "AuditLog");
            Data.Tests.SchemaDatabase.Create(SpecStore, "Measurement");
            authorization = AuthorizationService.Program.Start(authorizationUrl);
            tenant = TenantService.Program.Start(tenantUrl);
            // Locked while every tenant's read and write connections are repointed: "local" gets
            // Database and every other tenant gets SpecStore.
            lock (TenantService.Program.Tenants)
            {
                foreach (var t in TenantService.Program.Tenants)
                    t.SqlConnectionRead = t.SqlConnectionWrite = t.Id == "local" ? Database : SpecStore;
            }
            services = new LocalServer(ServicesUrl, Answer);

            // AppProperties.Instance is set before Register, which receives it.
            AppProperties.Instance = new AppProperties();
            var builder = new ContainerBuilder();
            AutofacConfig.Register(builder, AppProperties.Instance);
            // No Redis here: cipher tokens are remembered in the registered dictionary cache, as in the standalone.
            builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces();
            var container = builder.Build();
            MapperConfig.Configure();

            BaseUrl = $"http://localhost:{LocalServer.FreePort()}/";
            host = WebApp.Start(new StartOptions(BaseUrl), app =>
            {
                var config = new HttpConfiguration();
                WebApiConfig.Register(config);
                AutofacConfig.Use(app, config, container);
            });
            // Signs in as admin against the in-process authorization service, and the token goes
            // into a default header, so every request through Http is authenticated.
            var token = JObject.Parse(new WebClient().DownloadString(authorizationUrl + "api/authentication/authenticate/admin?password=admin"))["Token"];
            // BaseAddress ends in api/, so relative paths such as "measurements" resolve under it.
            Http = new HttpClient { BaseAddress = new Uri(BaseUrl + "api/") };
            Http.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "Bearer " + token);
        }

        public string BaseUrl { get; }
        public HttpClient Http { get; }

        public static string[] JcampLines => Jcamp.Split('|');

        /// <summary>A spectrum blob as the service writes it: JSON, gzipped.</summary>
        public static byte[] SpectrumBlob() => GZipHelper.Compress(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new SpectrumDataDto { JCampData = JcampLines, PeakPositions = "510" })));

        /// <summary>
        /// Deserializes the text returned by the untyped Send, which has already thrown on a
        /// failure status.
        /// </summary>
        public async Task<T> Send<T>(HttpMethod method, string path, object body = null)
        {
            var text = await Send(method, path, body);
            return JsonConvert.DeserializeObject<T>(text);
        }

        /// <summary>
        /// An audit entry, when given, travels as JSON in the x-AuditLogEntry header, and an empty
        /// string is sent when there is no body; any non-success status throws HttpRequestException
        /// naming the method, the path, the status and the response text.
        /// </summary>
        public async Task<string> Send(HttpMethod method, string path, object body = null, AuditLogService.Dto.EntryDto audit = null)
        {
            var request = new HttpRequestMessage(method, path);
            if (audit != null)
                request.Headers.Add("x-AuditLogEntry", JsonConvert.SerializeObject(audit));
            request.Content = body == null ? new StringContent("") : new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = await Http.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException($"{method} {path}: {(int)response.StatusCode} {text}");
            return text;
        }

        /// <summary>A recorded call of the other services: events and commands are sent without waiting for them.</summary>
        public async Task<string> Call(Func<string, bool> match)
        {
            for (var i = 0; i < 100 && !Calls.Any(match); i++)
                await Task.Delay(100);
            return Calls.FirstOrDefault(match);
        }

        public MeasurementDbContext Context(string connection) => new MeasurementDbContext(connection, false);

        /// <summary>
        /// Values bind by position to parameters named p0, p1 and so on, and the query always runs
        /// against the local tenant's database.
        /// </summary>
        public object Scalar(string sql, params object[] values)
        {
            using (var connection = new NpgsqlConnection(Database))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (var i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i]);
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath;
            // Segments after the leading slash: "/properties/Services/EventServiceUrl" gives
            // properties, Services and EventServiceUrl, and the second segment becomes the Realm.
            var parts = path.Split('/').Skip(1).ToArray();
            if (parts[0] == "properties")
            {
                // Only five property names are answered: the blob, event and IndicatorService URLs
                // all point at this listener, and any other name gets 404.
                var url = parts.Last() == "AuthorizationServiceUrl.Internal" ? authorizationUrl : parts.Last() == "TenantServiceUrl.Internal" ? tenantUrl
                    : new[] { "RalvoRixUrl.Internal", "BlobRepositoryServiceUrl.Internal", "EventServiceUrl" }.Contains(parts.Last()) ? ServicesUrl : null;
                if (url == null) { response.StatusCode = 404; return; }
                LocalServer.WriteJson(response, 200, JsonConvert.SerializeObject(new { Realm = parts[1], Name = parts.Last(), Value = url.TrimEnd('/') }));
                return;
            }
            var body = LocalServer.ReadBody(request);
            if (path.StartsWith("/api/blobs/data/"))
            {
                // Blob keys are the path after /api/blobs/data/, so
                // "/api/blobs/data/DefaultTenant/measurement/x" is keyed
                // "DefaultTenant/measurement/x".
                var key = string.Join("/", parts.Skip(3));
                if (request.HttpMethod == "GET")
                {
                    if (Blobs.TryGetValue(key, out var blob)) LocalServer.Write(response, 200, "application/octet-stream", blob);
                    else response.StatusCode = 404;
                }
                else if (parts.Length > 4)
                    LocalServer.Write(response, 200, "application/json", Encoding.UTF8.GetBytes((Blobs[key] = body) != null ? "true" : "false"));
                else if (request.QueryString["source"] != null)
                {
                    foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.UTF8.GetString(body)))
                        Blobs[parts[3] + "/" + pair.Value] = Blobs[request.QueryString["source"] + "/" + pair.Key];
                }
                else
                    LocalServer.Write(response, 200, "application/octet-stream", BlobStream(parts[3], JsonConvert.DeserializeObject<string[]>(Encoding.UTF8.GetString(body))));
                return;
            }
            // Every other request is recorded as method, path and body text, which Call searches,
            // and is answered with an empty JSON object.
            Calls.Enqueue($"{request.HttpMethod} {path} {Encoding.UTF8.GetString(body)}");
            LocalServer.WriteJson(response, 200, "{}");
        }

        /// <summary>The blob service's answer to a list of paths (the client's BlobEnumerator protocol).</summary>
        private byte[] BlobStream(string repository, IEnumerable<string> paths)
        {
            using (var ms = new MemoryStream())
            using (var writer = new BinaryWriter(ms, Encoding.UTF8))
            {
                // Four header characters and the int 1 come first, then for each stored path:
                // true, the path as a length-prefixed string, the byte count and the bytes; a
                // final false ends the list, and paths with no blob are left out while the rest
                // keep the requested order.
                writer.Write("CDBR".ToCharArray());
                writer.Write(1);
                foreach (var path in paths.Where(p => Blobs.ContainsKey(repository + "/" + p)))
                {
                    writer.Write(true);
                    writer.Write(path);
                    writer.Write(Blobs[repository + "/" + path].Length);
                    writer.Write(Blobs[repository + "/" + path]);
                }
                writer.Write(false);
                writer.Flush();
                return ms.ToArray();
            }
        }

        public void Dispose()
        {
            // Stops the service before the listener and the services it calls.
            host.Dispose();
            services.Dispose();
            tenant.Dispose();
            authorization.Dispose();
        }
    }
}
