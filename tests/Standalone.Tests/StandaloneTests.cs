/*
 * Exercises the desktop host's backend services directly: local authentication against a registry
 * password, the single local tenant, language-specific content, firmware lists and checksum
 * refusal, event callbacks, the server id file, the backup job log and the front-end file server.
 * The static constructor points USERPROFILE and Mono's registry at a fresh temp folder before any
 * test runs, so every path the host derives lands there. These variables, the registry,
 * AppSettings.Language and the current directory are process-wide, which is why the assembly
 * attribute runs the tests one at a time. Settings and NewDir give each test its own LocalSettings
 * and, where needed, its own folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AuthorizationService.Client;
using AuthorizationService.Dto;
using DorriNo.Common.Audit;
using DorriNo.Common.Authorization;
using DorriNo.StandaloneApp;
using DorriNo.StandaloneApp.Backend;
using DorriNo.StandaloneApp.Backend.Controllers;
using DorriNo.StandaloneApp.Backend.Initialisation.Database;
using DorriNo.StandaloneApp.Backend.Services;
using DorriNo.StandaloneApp.Backend.Services.Firmwares;
using DorriNo.StandaloneApp.Frontend;
using EventService.Client;
using IndicatorGatewayApi.Indicator.Services;
using log4net;
using Microsoft.Win32;
using RalvoRix.Client;
using RalvoRix.Services;
using TenantService.Client;
using TenantService.Dto;
using Xunit;

// The desktop host keeps its paths under %USERPROFILE%, the registry and the current directory: process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Standalone.Tests
{
    /// <summary>The desktop host's backend parts that need neither WPF nor SQL Server, through its own classes.</summary>
    public class StandaloneTests
    {
        /// <summary>
        /// A new GUID on each test run, so registry files, id files and backup logs left by earlier
        /// runs are never seen.
        /// </summary>
        private static readonly string Home = Path.Combine(Path.GetTempPath(), "dorrino-standalone-" + Guid.NewGuid().ToString("N"));
        private static readonly ILog Log = LogManager.GetLogger(typeof(StandaloneTests));

        static StandaloneTests()
        {
            // A static constructor runs before the class's first static call or instance, so these
            // variables are set before any LocalSettings is built.
            Directory.CreateDirectory(Home);
            // Mono keeps HKEY_LOCAL_MACHINE in files under MONO_REGISTRY_PATH; the host's Windows paths start at USERPROFILE.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Home, "registry"));
            Environment.SetEnvironmentVariable("USERPROFILE", Home);
        }

        private static LocalSettings Settings(string webRoot = null)
        {
            // Each call makes a new LocalSettings; the optional webRoot replaces WebRoot so
            // file-reading services look in a test folder.
            var settings = new LocalSettings(Log);
            if (webRoot != null)
            {
                settings.WebRoot = webRoot;
            }
            return settings;
        }

        private static string NewDir()
        {
            // A fresh subfolder of Home on each call, so tests that write files never share a
            // folder.
            var dir = Path.Combine(Home, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public async Task Local_authentication_gives_the_user_the_admin_with_the_registry_password_and_else_the_indicator()
        {
            var settings = Settings();
            IAuthenticationApi auth = new AuthenticationService(settings, null);

            // Nothing is in the registry yet, so admin unlock is off and any password gives the
            // ordinary user token with the single tenant "local".
            Assert.False(await auth.IsAdminUnlockActive());
            var user = await auth.Authenticate("Local User", "secret");
            Assert.Equal(settings.UserToken, user.Token);
            Assert.Equal(new[] { "local" }, user.Tenants);

            using (var lm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = lm.CreateSubKey(@"Software\Jalmetix AB\Jalmetix DorriNo Pharma\Users\Admin"))
            {
                // HKEY_LOCAL_MACHINE lives under Home's registry folder through
                // MONO_REGISTRY_PATH, so this write only lasts for the current run.
                key.SetValue("PasswordHash", Passwords.CreateHash("secret"));
            }

            // With the hash stored, a wrong password still falls back to the user token, and only
            // the matching password yields the admin token with both roles.
            Assert.True(await auth.IsAdminUnlockActive());
            Assert.Equal(settings.UserToken, (await auth.Authenticate("Local User", "wrong")).Token);
            var admin = await auth.Authenticate("Local User", "secret");
            Assert.Equal(settings.AdminUserToken, admin.Token);
            Assert.Equal(new[] { "User", "Admin" }, admin.User.Roles.Select(r => r.Name));
            // Sorted here because only Authenticate's role order, User then Admin, is asserted.
            Assert.Equal(new[] { "Admin", "User" }, (await auth.Verify(admin.Token)).Roles.Select(r => r.Name).OrderBy(n => n));

            // A name with a null password is treated as an indicator device and receives the
            // indicator token.
            var indicator = await auth.Authenticate("device-1", null);
            Assert.Equal(settings.IndicatorToken, indicator.Token);
            Assert.Equal(UserType.Indicator, (await auth.Verify(indicator.Token)).Type);
            // An unknown token is not refused: Verify answers with the ordinary user's single
            // role.
            Assert.Equal(settings.User.Roles.Single().Name, (await auth.Verify("any other")).Roles.Single().Name);
        }

        [Fact]
        public async Task Local_tenant_is_the_only_one_and_nothing_is_licensed_or_bought()
        {
            ITenantApi tenants = new DorriNo.StandaloneApp.Backend.Services.TenantService(Settings());
            var tenant = await tenants.GetTenant("local");
            // Only the id "local" exists, at full level, with a connection string naming the
            // dorrino.local catalog; any other id has no tenant yet still reports Limited.
            Assert.Equal(TenantLevel.Full, tenant.Level);
            Assert.Contains("Initial Catalog=dorrino.local", tenant.SqlConnectionRead);
            Assert.Null(await tenants.GetTenant("other"));
            Assert.Equal(TenantLevel.Limited, await tenants.GetTenantLevel("other"));
            Assert.Equal(0, (await tenants.GetTenantBalance("local")).Balance);

            // Licensing does nothing locally: nothing is licensed, no costs are listed, and buying
            // or adding items throws NotImplementedException.
            ILicenseApi licences = new LicenseService();
            Assert.False(await licences.IsLicensed("library", "item"));
            Assert.Empty(await licences.GetCostPerItem("library"));
            await Assert.ThrowsAsync<NotImplementedException>(() => licences.BuyLicensedItems(new LicensedItemsDto()));
            await Assert.ThrowsAsync<NotImplementedException>(() => licences.AddLicensedItems(new LicensedItemsDto()));
        }

        [Fact]
        public async Task Content_is_read_in_the_configured_language_or_else_from_the_common_folder()
        {
            var root = NewDir();
            // The host builds these paths the Windows way ("Content\<language>\<file>"); on Linux that is one file name.
            File.WriteAllText(Path.Combine(root, "Content\\sv\\header.json"), "{\"Id\":\"h\",\"Title\":\"Rubrik\"}");
            File.WriteAllText(Path.Combine(root, "Content\\userguide.json"), "{\"Id\":\"g\",\"Title\":\"Guide\"}");
            // Static and process-wide, one more reason these tests must not run in parallel.
            AppSettings.Language = "sv";

            var content = new ContentService(new FileSystem(), Settings(root));

            // The header exists under "sv" and is read from there; the user guide exists only in
            // the common Content folder and is found there as the fallback.
            Assert.Equal("Rubrik", (await content.GetHeader()).Title);
            Assert.Equal("Guide", (await content.GetUserGuide()).Title);
        }

        [Fact]
        public async Task Firmware_list_offers_the_upgrade_and_the_file_is_refused_when_its_checksum_differs()
        {
            IFirmwareApi gateway = new GatewayFirmwareService();
            // From 5.1.1, or from an unknown (null) version, the only offer is 5.4.0; from 5.4.1,
            // newer than anything listed, nothing is offered.
            Assert.Equal(new[] { "5.4.0" }, (await gateway.GetFirmwares("5.1.1")).Select(f => f.Version));
            Assert.Equal(new[] { "5.4.0" }, (await gateway.GetFirmwares(null)).Select(f => f.Version));
            Assert.Empty(await gateway.GetFirmwares("5.4.1"));
            // Reaching 5.4.0 from 5.0.9 first needs 5.1.1, so both come back in upgrade order;
            // from 5.1.1 only the final step remains.
            Assert.Equal(new[] { "5.1.1", "5.4.0" }, (await gateway.GetRequired("5.4.0", "5.0.9")).Select(f => f.Version));
            Assert.Equal(new[] { "5.4.0" }, (await gateway.GetRequired("5.4.0", "5.1.1")).Select(f => f.Version));

            IFirmwareCheckService check = new FirmwareCheckService();
            // 5.3.9 has an update waiting and 5.4.0 has none.
            Assert.True(check.HasUpdates("5.3.9"));
            Assert.False(check.HasUpdates("5.4.0"));

            // The true argument lets Activator call a non-public constructor of the type, which is
            // looked up by name in IAuditContext's assembly.
            var audit = (IAuditContext)Activator.CreateInstance(typeof(IAuditContext).Assembly.GetType("DorriNo.Common.Audit.AuditContext"), true);
            IFirmwareV1Service files = new DorriNo.StandaloneApp.Backend.Services.Firmwares.FirmwareV1Service(audit);
            // An indicator version with no known file gives null rather than an exception.
            Assert.Null(await files.GetFirmwareFile("indicator:5.0.0"));

            var dir = NewDir();
            Directory.CreateDirectory(Path.Combine(dir, "Updates"));
            // Placed at the relative path the service reads once the current directory is switched
            // below, but with content that cannot match the expected checksum.
            File.WriteAllText(Path.Combine(dir, "Updates", "fw-upgrade.tar.gz.gpg"), "not the signed upgrade");
            // Process-wide, so it is restored in finally even when the assertion fails.
            var cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                var e = await Assert.ThrowsAsync<ArgumentException>(() => files.GetFirmwareFile("indicator:5.4.0"));
                Assert.Contains("tampered", e.Message);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void Event_callback_raises_the_event_with_the_posted_event()
        {
            var service = new EventCallbackService();
            var received = new List<EventDto>();
            service.Event += (sender, e) => received.Add(e);
            var posted = new EventDto { ServiceName = "RalvoRix", EventType = EventType.Added, ItemType = "StorageItem", ItemData = "42" };

            // The controller hands the posted object to the service, which raises Event with that
            // same instance; Assert.Same checks that it is not a copy.
            new EventCallbackController(Log, service).Callback(posted);

            Assert.Same(posted, received.Single());
        }

        [Fact]
        public void Server_id_is_created_once_in_the_logs_folder_and_read_back()
        {
            var settings = Settings();
            // The first instance creates the id file; the second must read back the same value
            // rather than make a new id.
            var first = new ServerIdService(new FileSystem(), settings, Log).DatabaseId;

            Assert.StartsWith("Standalone-", first);
            // LogsPath is joined with a backslash as the host does; on Linux that backslash is
            // part of the file name, and the read here uses the same string.
            Assert.Equal(first, File.ReadAllText(settings.LogsPath + "\\dorrino.local.id"));
            Assert.Equal(first, new ServerIdService(new FileSystem(), settings, Log).DatabaseId);
        }

        [Fact]
        public void Backup_log_is_parsed_so_finished_jobs_are_not_run_again()
        {
            // Parse accepts both colons and dots as time separators; a line starting with # and a
            // line with an unknown event word both give null.
            Assert.Equal(BackupEvent.Events.SuccessfullyCopied, BackupEvent.Parse("2020-01-02T03:04:05 a.mdf successfully copied to b.mdf").Event);
            Assert.Equal("ProcessDatabaseBackup", BackupEvent.Parse("2020-01-02T03.04.05 Failed: ProcessDatabaseBackup").Job);
            Assert.Null(BackupEvent.Parse("# 2020-01-02T03:04:05 Before: X"));
            Assert.Null(BackupEvent.Parse("2020-01-02T03:04:05 Unknown: X"));

            var fileSystem = new FileSystem();
            var settings = Settings();
            // A unique version gives a backup folder and log that no other test or earlier run has
            // written to.
            var version = Guid.NewGuid().ToString("N");
            // The backup folder must exist before the log is opened (DatabaseInitialiser makes it first).
            Directory.CreateDirectory(Home + "\\Jalmetix DorriNo Pharma\\Database\\BackupFor" + version);
            var outstanding = BackupLogFile.AllJobs();
            using (var log = new BackupLogFile(fileSystem, settings, version, outstanding))
            {
                Assert.True(log.ShouldTryImportBackedUpMeasurementRawData);
                // RunJob records the failure and rethrows the job's exception; the second,
                // successful run brings the log to two starts, one failure and one success.
                Assert.Throws<InvalidOperationException>(() => log.RunJob(() => throw new InvalidOperationException(), BackupLogFile.TryImportBackedUpMeasurementRawData));
                log.RunJob(() => { }, BackupLogFile.TryImportBackedUpMeasurementRawData);
                log.CountAttempts(BackupLogFile.TryImportBackedUpMeasurementRawData, out var started, out var failed, out var succeeded, out _);
                Assert.Equal((2, 1, 1), (started, failed, succeeded));
            }

            // A fresh copy of all jobs, handed to the reopened log below.
            outstanding = BackupLogFile.AllJobs();
            // Reopening the same version reads the log back: with the job recorded as succeeded,
            // the constructor leaves the outstanding set empty and the import is no longer wanted.
            using (var log = new BackupLogFile(fileSystem, settings, version, outstanding))
            {
                Assert.Empty(outstanding);
                Assert.False(log.ShouldTryImportBackedUpMeasurementRawData);
            }
        }

        /// <summary>
        /// Reads a non-public instance field declared on the object's runtime type; a wrong name
        /// makes GetField return null and the call throw.
        /// </summary>
        private static object Field(object o, string name)
            => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        [Fact]
        public void Front_end_server_answers_a_file_and_falls_back_to_the_index()
        {
            var root = NewDir();
            File.WriteAllText(Path.Combine(root, "app.js"), "var app;");
            File.WriteAllText(Path.Combine(root, "Application\\Views\\Index.html"), "<html>index</html>");
            // Binding to port 0 makes the OS choose a free port, which is released at once so the
            // server can take it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            var server = new HttpServer(new FileSystem(), Settings(root));
            // HttpServer.Start reports failures with WPF's MessageBox, and Mono has no PresentationFramework to compile it
            // against; so its three listener lines are done here, and the server's own thread answers.
            var listener = (HttpListener)Field(server, "listener");
            // The server's private listener is given the prefix and started here, and its own
            // thread, started next, answers the requests below.
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            ((Thread)Field(server, "listenerThread")).Start();
            try
            {
                using (var client = new WebClient())
                {
                    Assert.Equal("var app;", client.DownloadString($"http://localhost:{port}/app.js"));
                    Assert.Equal("application/javascript", client.ResponseHeaders[HttpResponseHeader.ContentType]);
                    // A path with no matching file gets Application\Views\Index.html as text/html,
                    // so client-side routes such as /measurements/12 still load the app.
                    Assert.Equal("<html>index</html>", client.DownloadString($"http://localhost:{port}/measurements/12"));
                    Assert.Equal("text/html", client.ResponseHeaders[HttpResponseHeader.ContentType]);
                }
            }
            finally
            {
                // Disposed in finally so the listener stops and frees the port even when an
                // assertion fails.
                server.Dispose();
            }
        }
    }
}
