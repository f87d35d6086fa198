/*
 * Runs the audit log service in process over OWIN with its real Autofac container and its own
 * database, and drives it both through the HTTP client and directly through a request scope.
 * AuditLogHost is the xUnit class fixture: its constructor creates the database, starts a helper
 * listener for the configuration, token-verification and tenant calls the service makes, builds
 * the container, and only then starts the web app on a free port. All tests in the class share
 * this one host and database, so each test looks up its own entries by id rather than expecting an
 * empty table. The tests cover entry versions on update, an update that waits for the caller's
 * unit of work to save, and 404 for unknown ids.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using AuditLogService;
using AuditLogService.Client;
using AuditLogService.Db.Data;
using AuditLogService.Dto;
using AuditLogService.Extensions;
using AuditLogService.Services;
using Autofac;
using Common.Tests;
using DorriNo.Common.Client;
using DorriNo.Common.Db;
using DorriNo.Common.Token;
using DorriNo.Common.Utils;
using DorriNo.Common.Web.Owin.Middleware.Private;
using Microsoft.Owin.Hosting;
using TenantService.Dto;
using Xunit;

namespace AuditLog.Tests
{
    /// <summary>
    /// The audit log service as its Startup joins it (WebApiConfig, AutofacConfig Register/Use), on a free port, with its
    /// own database made from schema/AuditLog.sql. A listener at the ConfigurationService address of App.config answers the
    /// property, token and tenant calls; properties it does not know take their defaults.
    /// </summary>
    public sealed class AuditLogHost : IDisposable
    {
        /// <summary>
        /// Every ServiceUrl.Internal property that Answer returns carries this same address, so
        /// every service URL the audit service looks up leads back to this one listener. The port
        /// is fixed, unlike the service's free port, because the class summary ties it to the
        /// ConfigurationService address in App.config.
        /// </summary>
        public const string ServicesUrl = "http://localhost:28089/";

        /// <summary>
        /// Static, so the constructor, Request and Answer's tenant reply all use the same
        /// connection string.
        /// </summary>
        public static readonly string Database = Data.Tests.SchemaDatabase.ConnectionString("dorrino_auditlog_tests");

        private readonly LocalServer services;
        private readonly IDisposable host;

        /// <summary>
        /// The database is created first and the web app is started last, so requests can only
        /// arrive once the schema and the finished container are both in place.
        /// </summary>
        public AuditLogHost()
        {
            Data.Tests.SchemaDatabase.Create(Database, "AuditLog");
            services = new LocalServer(ServicesUrl, Answer);

            var builder = new ContainerBuilder();
            AutofacConfig.Register(builder, new AppProperties());
            // No Redis here: cipher tokens are remembered in the registered dictionary cache, as in the standalone.
            builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces();
            Container = builder.Build();

            BaseUrl = $"http://localhost:{LocalServer.FreePort()}/";
            host = WebApp.Start(new StartOptions(BaseUrl), app =>
            {
                var config = new HttpConfiguration();
                WebApiConfig.Register(config);
                // AutofacConfig.Use receives the same Container the fixture exposes, so scopes
                // begun in Request resolve the same registrations as the HTTP pipeline.
                AutofacConfig.Use(app, config, Container);
            });
        }

        public IContainer Container { get; }
        public string BaseUrl { get; }

        /// <summary>A request scope of the service with the tenant the middleware would select.</summary>
        public ILifetimeScope Request()
        {
            // The AutofacWebRequest tag makes per-request registrations resolve as they do inside
            // the pipeline. The caller owns the returned scope and must dispose it.
            var scope = Container.BeginLifetimeScope("AutofacWebRequest");
            // Set directly, in place of the middleware: both the read and the write connection of
            // tenant local point at the test database.
            scope.Resolve<IUserContext>().Tenant = new TenantDto { Id = "local", SqlConnectionRead = Database, SqlConnectionWrite = Database };
            return scope;
        }

        /// <summary>The client (AuditLogService.Client) as a caller holds it, with the admin's bearer token.</summary>
        public IAuditLogApi Api()
        {
            var scope = Container.BeginLifetimeScope("AutofacWebRequest");
            // admin-token is the value that Answer's verify route accepts, and that route replies
            // with user admin and current tenant local.
            scope.Resolve<IUserContext>().Token = "admin-token";
            return RestHttpClient.GetClient<IAuditLogApi>(scope, BaseUrl, "application/json");
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath;
            if (path.EndsWith("ServiceUrl.Internal"))
                LocalServer.WriteJson(response, 200, $"{{\"Realm\":\"Services\",\"Name\":\"{path.Split('/').Last()}\",\"Value\":\"{ServicesUrl.TrimEnd('/')}\"}}");
            else if (path == "/api/authentication/verify/admin-token")
                LocalServer.WriteJson(response, 200, "{\"UserName\":\"admin\",\"CurrentTenant\":\"local\",\"Roles\":[]}");
            else if (path == "/api/tenants/local")
                LocalServer.WriteJson(response, 200, Newtonsoft.Json.JsonConvert.SerializeObject(new TenantDto { Id = "local", SqlConnectionRead = Database, SqlConnectionWrite = Database }));
            else
                response.StatusCode = 404;
        }

        public void Dispose()
        {
            // The web app is stopped before the listener it calls out to.
            host.Dispose();
            services.Dispose();
        }
    }

    public class AuditLogTests : IClassFixture<AuditLogHost>
    {
        private readonly AuditLogHost fixture;
        private readonly IAuditLogApi api;

        public AuditLogTests(AuditLogHost fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new instance of this class for each test, so each test gets a fresh
            // client while sharing the fixture's host.
            api = fixture.Api();
        }

        /// <summary>The entry as AuditAttribute sends it when an action starts.</summary>
        private Task<AddEntryResultDto> AddEntry(string operation) => api.AddEntry(new EntryDto
        {
            Initiator = new ActorDto(ActorTypes.User, new ActorIdDto("admin")),
            Operation = operation,
            StartTime = DateTimeFormatter.FormatDateTime(DateTime.UtcNow)
        });

        [Fact]
        public async Task An_entry_added_then_updated_with_its_scope_is_read_back_with_its_new_version()
        {
            // A newly added entry starts at version 0. Its Id is then used to update it and read
            // it back.
            var added = (await AddEntry("AddCaseReport")).Entry;
            added.AddEntity(Entity.Types.CaseReport, "cr1", 2, "Active");
            added.EndTime = "2020-01-02 03:04:05";

            var updated = (await api.UpdateEntry(added)).Entry;
            var read = await api.GetEntry(added.Id.Id);

            Assert.NotEqual(0, added.Id.Id);
            Assert.Equal(0, added.Version.Version);
            // The update raises the version from 0 to 1, and the read-back entry reports that same
            // version.
            Assert.Equal(1, updated.Version.Version);
            Assert.Equal(1, read.Version.Version);
            Assert.Equal(("AddCaseReport", "admin", "2020-01-02 03:04:05"), (read.Operation, read.Initiator.Id.Id, read.EndTime));
            var item = Assert.Single(read.Scope);
            // The scope item's EntryVersion of 1 ties the entity to the update that added it, not
            // to the add at version 0.
            Assert.Equal((EntityTypes.CaseReport, "cr1", 2, "Active", 1), (item.Entity.Type, item.Entity.Id.Id, item.Version.Version, item.State.State, item.EntryVersion.Version));
            // Contains with a match on id, since other tests in the class add entries to the same
            // shared database.
            Assert.Contains((await api.GetEntries()).Entries, e => e.Id.Id == added.Id.Id && e.Version.Version == 1);
        }

        [Fact]
        public async Task An_in_process_update_is_saved_by_the_callers_unit_of_work()
        {
            var entry = (await AddEntry("AddMeasurement")).Entry;

            using (var request = fixture.Request())
            {
                // The BaseModel's CreatedBy, anna, is expected to come back as the scope item's
                // CreatedBy.
                entry.AddEntity(Entity.Types.Measurement, "m1", 3, "Active", new BaseModel { CreatedBy = "anna" });
                request.Resolve<IAuditLogService>().UpdateEntry(entry);
                // Before SaveChanges the in-process update is not visible over HTTP, so the stored
                // entry is still at version 0.
                Assert.Equal(0, (await api.GetEntry(entry.Id.Id)).Version.Version);
                // Resolved from the same request scope as the service; the test expects this call
                // to commit the pending update, after which the version read back is 1.
                request.Resolve<TenantUnitOfWork<AuditLogDbContext>>().SaveChanges();
            }

            var read = await api.GetEntry(entry.Id.Id);
            Assert.Equal(1, read.Version.Version);
            Assert.Equal(("m1", "anna", 1), (Assert.Single(read.Scope).Entity.Id.Id, read.Scope[0].CreatedBy, read.Scope[0].EntryVersion.Version));
        }

        [Fact]
        public async Task An_unknown_entry_answers_404()
        {
            // 999999 is taken as an id no test creates. The client surfaces the 404 as an
            // HttpResponseException that carries the response.
            var get = await Assert.ThrowsAsync<HttpResponseException>(() => api.GetEntry(999999));
            var put = await Assert.ThrowsAsync<HttpResponseException>(() => api.UpdateEntry(new EntryDto { Id = new EntryIdDto(999999), StartTime = "2020-01-02 03:04:05" }));

            Assert.Equal(HttpStatusCode.NotFound, get.Response.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, put.Response.StatusCode);
        }
    }
}
