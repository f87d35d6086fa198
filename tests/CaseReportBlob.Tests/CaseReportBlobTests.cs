using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using AuthorizationService.Client;
using BlobRepositoryService.Client;
using CaseReportService.Client;
using CaseReportService.Dto;
using Common.Tests;
using DorriNo.Common.Autofac;
using DorriNo.Common.Client;
using DorriNo.Common.Token;
using DorriNo.Common.Web.Owin.Middleware.Private;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Owin;
using Xunit;

namespace CaseReportBlob.Tests
{
    /// <summary>
    /// Both services as their Startup joins them (WebApiConfig, AutofacConfig Register/Use), each on a free port, with
    /// the authorization and tenant stand-ins in process. The tenant `local` reads and writes the tests' own database;
    /// the blob repository Default has a second one. A listener at the ConfigurationService address of App.config
    /// answers the properties that point there; the others take their defaults.
    /// </summary>
    public sealed class Services : IDisposable
    {
        /// <summary>
        /// The class summary ties this fixed port to App.config's ConfigurationService address;
        /// every other host takes a free port.
        /// </summary>
        public const string ConfigurationUrl = "http://localhost:28087/";
        /// <summary>
        /// Static initializers run before the constructor, so both databases exist before any host
        /// starts. Tenant carries the CaseReport, AuditLog and Blob schemas for everything stored
        /// under tenant local, while Master carries only Blob, for the repository Default.
        /// </summary>
        private static readonly string Tenant = Database("dorrino_casereportblob_tests", "CaseReport", "AuditLog", "Blob");
        private static readonly string Master = Database("dorrino_casereportblob_master_tests", "Blob");

        /// <summary>
        /// Holds every started host in start order, and Dispose stops them in that same order.
        /// </summary>
        private readonly List<IDisposable> hosts = new List<IDisposable>();
        private readonly ILifetimeScope caller;

        public Services()
        {
            var authorizationUrl = $"http://localhost:{LocalServer.FreePort()}/";
            var tenantUrl = $"http://localhost:{LocalServer.FreePort()}/";
            hosts.Add(AuthorizationService.Program.Start(authorizationUrl));
            // TenantService.Program.Start reloads Tenants from its JSON file, so the connection
            // overrides below must come after it or they would be lost.
            hosts.Add(TenantService.Program.Start(tenantUrl));
            // Single throws if the JSON holds no tenant local or more than one.
            TenantService.Program.Tenants.Single(t => t.Id == "local").SqlConnectionWrite = Tenant;
            TenantService.Program.Tenants.Single(t => t.Id == "local").SqlConnectionRead = Tenant;
            // Keys are realm/name and values carry no trailing slash. The tenant's blob repository
            // uses the tenant database, and this entry gives the repository Default the Master
            // database instead.
            var properties = new Dictionary<string, string>
            {
                ["Services/AuthorizationServiceUrl.Internal"] = authorizationUrl.TrimEnd('/'),
                ["Services/TenantServiceUrl.Internal"] = tenantUrl.TrimEnd('/'),
                ["BlobRepositoryService/DefaultConnectionString"] = Master,
            };
            // Only these three properties are answered; per the class summary, every other
            // property takes its default.
            hosts.Add(new LocalServer(ConfigurationUrl, LocalServer.Properties(properties)));

            CaseReportService.MapperConfig.Configure();
            // Start returns the service's base URL, which becomes the case report client's
            // address.
            var caseReports = Start(b => CaseReportService.AutofacConfig.Register(b, new CaseReportService.AppProperties()), CaseReportService.WebApiConfig.Register, CaseReportService.AutofacConfig.Use);
            BlobUrl = Start(b => BlobRepositoryService.AutofacConfig.Register(b, new BlobRepositoryService.AppProperties()), BlobRepositoryService.WebApiConfig.Register, BlobRepositoryService.AutofacConfig.Use);

            Token = RestHttpClient.GetClient<IAuthenticationApi>(authorizationUrl, "application/json", false).Authenticate("admin", "admin").Result.Token;
            var builder = new ContainerBuilder();
            // The caller's own request scope (its user and audit contexts), holding the admin's bearer token.
            builder.RegisterAllAttributedTypes(new[] { typeof(IUserContext).Assembly }, false);
            // Tagged like a web request so that the user context resolves as it would per request.
            // Its Token is set here, and both clients below are built on this scope.
            caller = builder.Build().BeginLifetimeScope("AutofacWebRequest");
            caller.Resolve<IUserContext>().Token = Token;
            CaseReports = RestHttpClient.GetClient<ICaseReportApi>(caller, caseReports, "application/json");
            // The repository client wraps the generated IBlobApi; the tests use it for the
            // precompress and decompress options and for bulk reads.
            Blobs = new BlobRepositoryClient(RestHttpClient.GetClient<IBlobApi>(caller, BlobUrl, "application/json"));
        }

        public ICaseReportApi CaseReports { get; }
        public IBlobRepositoryClient Blobs { get; }
        public string BlobUrl { get; }
        public string Token { get; }

        /// <summary>The service's pipeline on a free port; no Redis here, cipher tokens are remembered in the dictionary cache.</summary>
        private string Start(Action<ContainerBuilder> register, Action<HttpConfiguration> webApi, Action<IAppBuilder, HttpConfiguration, ILifetimeScope> use)
        {
            // Each service gets a container of its own, so the two services share no
            // registrations.
            var builder = new ContainerBuilder();
            register(builder);
            // Registered after the service's own registrations so that, under Autofac's rule that
            // the last registration wins, it becomes the default for its interfaces.
            builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces();
            var container = builder.Build();
            var url = $"http://localhost:{LocalServer.FreePort()}/";
            hosts.Add(WebApp.Start(new StartOptions(url), app =>
            {
                var config = new HttpConfiguration();
                webApi(config);
                use(app, config, container);
            }));
            return url;
        }

        /// <summary>A new database with the given shipped schema files; its connection string.</summary>
        private static string Database(string name, params string[] schemas)
        {
            var database = Data.Tests.SchemaDatabase.ConnectionString(name);
            Data.Tests.SchemaDatabase.Create(database, schemas);
            return database;
        }

        public void Dispose() => hosts.ForEach(h => h.Dispose());
    }

    public class CaseReportBlobTests : IClassFixture<Services>
    {
        private readonly Services services;

        public CaseReportBlobTests(Services services)
        {
            this.services = services;
        }

        private ICaseReportApi CaseReports => services.CaseReports;
        private IBlobRepositoryClient Blobs => services.Blobs;

        /// <summary>
        /// Version defaults to null, which shows as nothing after the colon when the tests format
        /// items, for example "i1:".
        /// </summary>
        private static CaseReportItemDto Item(CaseReportItemType type, string value, int? version = null) => new CaseReportItemDto { ItemType = type, ItemValue = value, Version = version };

        [Fact]
        public async Task A_case_report_is_added_updated_into_a_new_version_listed_read_by_version_printed_and_removed()
        {
            var added = await CaseReports.AddCaseReport(new CaseReportDto
            {
                Tag = "first", Time = new DateTime(2020, 1, 2, 3, 4, 5),
                Items = new List<CaseReportItemDto> { Item(CaseReportItemType.Measurement, "m1", 3), Item(CaseReportItemType.ImageCapture, "i1"), Item(CaseReportItemType.Html, "<p>Seen &amp; noted</p>") }
            });
            // Updating with the same Id produces a new version of the report, 2, rather than a new
            // report.
            var updated = await CaseReports.UpdateCaseReport(new CaseReportDto
            {
                Id = added.Id, Tag = "second", Time = new DateTime(2020, 1, 3),
                Items = new List<CaseReportItemDto> { Item(CaseReportItemType.ImageCapture, "i2"), Item(CaseReportItemType.Measurement, "m2", 1) }
            });

            // The list shows the active version, so Tag is "second". Description is "" because
            // that version has no Html item.
            var listed = (await CaseReports.GetCaseReportInfoList()).CaseReports.Single(r => r.Id == added.Id);
            var first = await CaseReports.GetCaseReport(added.Id, 1);
            var active = await CaseReports.GetCaseReport(added.Id, null);
            await CaseReports.PrintCaseReport(added.Id);
            await CaseReports.RemoveCaseReport(added.Id);

            Assert.Equal((1, added.Id, 2), (added.Version, updated.Id, updated.Version));
            Assert.Equal(("second", new DateTime(2020, 1, 3), ""), (listed.Tag, listed.Time, listed.Description));
            Assert.Equal(("first", new DateTime(2020, 1, 2, 3, 4, 5)), (first.Tag, first.Time));
            // Version 1 keeps its items in the order they were sent, with the HTML stored exactly
            // as given, entity included.
            Assert.Equal(new[] { "m1:3", "i1:", "<p>Seen &amp; noted</p>:" }, first.Items.Select(i => $"{i.ItemValue}:{i.Version}"));
            Assert.Equal((2, "second"), (active.Version, active.Tag));
            // The active version's items keep the new order, with ImageCapture now first.
            Assert.Equal(new[] { "ImageCapture i2:", "Measurement m2:1" }, active.Items.Select(i => $"{i.ItemType} {i.ItemValue}:{i.Version}"));
            Assert.DoesNotContain((await CaseReports.GetCaseReportInfoList()).CaseReports, r => r.Id == added.Id);
            // After removal, reading, printing and removing again each answer 404.
            foreach (var call in new Func<Task>[] { () => CaseReports.GetCaseReport(added.Id, null), () => CaseReports.PrintCaseReport(added.Id), () => CaseReports.RemoveCaseReport(added.Id) })
                Assert.Equal(HttpStatusCode.NotFound, (await Assert.ThrowsAsync<HttpResponseException>(call)).Response.StatusCode);
        }

        [Fact]
        public async Task The_description_of_a_listed_case_report_is_the_text_of_its_html_item()
        {
            var added = await CaseReports.AddCaseReport(new CaseReportDto { Tag = "html", Items = new List<CaseReportItemDto> { Item(CaseReportItemType.Html, "<p>Seen &amp; <b>noted</b></p>") } });

            // Tags are stripped and the entity decoded: "<p>Seen &amp; <b>noted</b></p>" becomes
            // "Seen & noted".
            Assert.Equal("Seen & noted", (await CaseReports.GetCaseReportInfoList()).CaseReports.Single(r => r.Id == added.Id).Description);
        }

        [Fact]
        public async Task Blobs_are_put_compressed_and_not_read_back_in_bulk_and_deleted_in_their_own_repository()
        {
            // DefaultTenant is the tenant's repository in the tenant database; Default is the
            // repository in the Master database.
            var (repository, other) = (Repository.DefaultTenant, Repository.Default);
            var text = Encoding.UTF8.GetBytes($"spectrum of {repository}");
            var path = $"measurement/{repository}/rawdata";

            Assert.True(await Blobs.PutBlob(text, repository, path));
            // With precompress the stored bytes are compressed, so a plain read of the .gz blob
            // differs from the text, and only a read with decompress gives the text back.
            Assert.True(await Blobs.PutBlob(text, repository, path + ".gz", precompress: true));

            Assert.Equal(text, await Blobs.GetBlob(repository, path));
            Assert.Equal(text, await Blobs.GetBlob(repository, path + ".gz", decompress: true));
            Assert.NotEqual(text, await Blobs.GetBlob(repository, path + ".gz"));
            // The same path in the other repository is a miss, which the client returns as null
            // rather than throwing.
            Assert.Null(await Blobs.GetBlob(other, path));
            var bulk = new List<(string, string)>();
            // "missing" is asked for but simply not returned, so only path and path.gz come back.
            // The .gz blob comes back in its compressed form, so only path's text is checked.
            using (var blobs = await Blobs.GetBlobs(repository, new[] { path, "missing", path + ".gz" }, false))
                while (blobs.MoveNext())
                    bulk.Add((blobs.Current.Path, Encoding.UTF8.GetString(blobs.Current.Bytes)));
            Assert.Equal(new[] { (path, $"spectrum of {repository}") }, bulk.Where(b => b.Item1 == path));
            Assert.Equal(new[] { path, path + ".gz" }, bulk.Select(b => b.Item1).OrderBy(p => p));

            // Deleting one path leaves the other blob in the same repository untouched.
            await Blobs.DeleteBlob(repository, path);
            Assert.Null(await Blobs.GetBlob(repository, path));
            Assert.NotNull(await Blobs.GetBlob(repository, path + ".gz"));
        }

        [Fact]
        public async Task A_missing_blob_or_repository_answers_404_and_the_tenant_repository_without_a_token_403()
        {
            using (var client = new HttpClient())
            {
                // Without a bearer token the tenant repository refuses with 403 before looking for
                // the blob. With the token, a missing blob and an unknown repository name both
                // give 404.
                Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync(services.BlobUrl + "api/blobs/data/DefaultTenant/no/such/blob")).StatusCode);
                client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "Bearer " + services.Token);
                Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(services.BlobUrl + "api/blobs/data/DefaultTenant/no/such/blob")).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(services.BlobUrl + "api/blobs/data/Nowhere/a")).StatusCode);
            }
            // Through the client, the same 404 becomes null.
            Assert.Null(await Blobs.GetBlob(Repository.DefaultTenant, "no/such/blob"));
        }
    }
}
