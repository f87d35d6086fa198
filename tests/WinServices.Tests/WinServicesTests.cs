/*
 * Integration tests for three Windows services, an installer's command-line parser and its config
 * writer. The log, authorization and backup test classes join the xUnit "Database" collection, so
 * they share one TestDatabase fixture built once and run one after another over the same rows; the
 * installer tests need no database. The log test hosts its service in process over Mono's local
 * event log and reads the list route over HTTP, while the other two call controllers and services
 * directly. The static AutoMapper mapper is shared, so the two tests that use it reset it first.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Tests;
using ConfigurationService.Repository;
using ConfigurationService.Repository.Data;
using DatabaseBackupRestoreService;
using DatabaseBackupService.Controllers;
using DatabaseBackupService.Dto;
using DatabaseBackupService.Services;
using DorriNoInstaller;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Npgsql;
using WindowsAuthorizationService;
using WindowsAuthorizationService.Controllers;
using WindowsAuthorizationService.Repositories;
using WindowsAuthorizationService.Services;
using WindowsLogService.Dto;
using Xunit;

namespace WinServices.Tests
{
    /// <summary>The database named in App.config, made anew from the shipped schema files the three services use.</summary>
    public sealed class TestDatabase
    {
        /// <summary>
        /// xUnit builds this fixture once, before the first test of the "Database" collection runs,
        /// so the schema is created a single time per run.
        /// </summary>
        public TestDatabase()
        {
            // The three names pick the schema sets to load into the database behind the App.config
            // connection string.
            Data.Tests.SchemaDatabase.Create(ConfigurationManager.ConnectionStrings["DatabaseConnectionString"].ConnectionString, "WindowsLog", "Users", "Configuration");
        }
    }

    /// <summary>
    /// Binds the collection name to TestDatabase; each class marked [Collection("Database")] gets
    /// the same instance, and xUnit does not run those classes in parallel.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<TestDatabase>
    {
    }

    [Collection("Database")]
    public class WindowsLogServiceTests
    {
        /// <summary>
        /// Events are written under this source, which is registered in the Security log before the
        /// first write.
        /// </summary>
        private const string Source = "Microsoft-Windows-Security-Auditing";

        /// <summary>
        /// Writes one Security event whose insertion strings put the SID at index 4, matching the
        /// registered user's SID, and the account name at index 5.
        /// </summary>
        private static void Logon(long eventId, string user, string message = null)
        {
            // Security event strings: [5] is the account name; Mono's local log joins them into the message.
            EventLog.WriteEvent(Source, new EventInstance(eventId, 0), "S-1-0", "-", "-", "0x0", "S-1-5-21-9", user, "vm", message ?? "An account was successfully logged on.");
            // Spaces successive events 20 ms apart, so their times differ for the newest-first
            // order asserted below.
            Thread.Sleep(20);
        }

        /// <summary>WindowsLogService.exe's host and the gateway's route (api/winlogs/list), over Mono's local event log.</summary>
        [Fact]
        public async Task Logons_of_known_users_are_imported_from_the_security_log_and_listed_newest_first()
        {
            // Points Mono's event log at a fresh folder under the temp path, so events from
            // earlier runs never appear in the import.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Path.GetTempPath(), "winservices-tests-eventlog-" + Guid.NewGuid()));
            EventLog.CreateEventSource(Source, "Security");
            // Only this SID is registered, so only events carrying it count as a known user's
            // logons.
            await new UsersRepository().AddDorriNoUser(new WindowsUser { SID = "S-1-5-21-9", Name = "lena", Domain = "vm", IsActive = true });
            // 4624 is a successful logon, 4634 a logoff and 4625 a failed logon; the intruder's
            // event uses an unregistered account.
            Logon(4624, "lena");
            Logon(4624, "intruder");
            Logon(4634, "lena");
            Logon(4625, "lena", "An account failed to log on.");

            // A free port lets the in-process host bind without clashing with other listeners.
            var url = $"http://localhost:{LocalServer.FreePort()}/";
            AutoMapper.Mapper.Reset();
            // Disposing the returned handle stops the host at the end of the block.
            using (WebApp.Start<WindowsLogService.Startup>(url: url))
            {
                // Requesting the list route runs the import from the event log before the entries
                // are returned.
                var list = JsonConvert.DeserializeObject<WindowsLogEntryListDto>(await new HttpClient().GetStringAsync(url + "api/winlogs/list"));

                // Trace: of four events, the intruder's is dropped as unknown and the logoff
                // yields no entry, leaving the failed logon (written last) ahead of the first
                // successful one.
                Assert.Equal(new[] { "Failed login", "Successful Login" }, list.WindowsLogEntries.Select(e => e.EventType));
                Assert.All(list.WindowsLogEntries, e => Assert.Equal("lena", e.AccountName));
                // A second import adds nothing: only events after the last stored one are taken.
                list = JsonConvert.DeserializeObject<WindowsLogEntryListDto>(await new HttpClient().GetStringAsync(url + "api/winlogs/list"));
                // The count stays at two; it would grow if already imported events were taken
                // again.
                Assert.Equal(2, list.WindowsLogEntries.Count);
            }
        }
    }

    [Collection("Database")]
    public class WindowsAuthorizationServiceTests
    {
        [Fact]
        public async Task User_types_are_listed_and_a_type_change_by_the_super_admin_is_recorded_in_the_history()
        {
            // The static mapper, as WindowsAuthorizationService's Startup sets it (another test sets it as WindowsLogService's Startup does).
            AutoMapper.Mapper.Reset();
            // Sets up the mappings the controller and repositories below depend on.
            MapperConfig.Configure();
            var users = new UsersRepository();
            var current = users.GetCurrentWindowsUser();
            // A fixed SID lets ChangeUserType address this account later, while its Name and
            // Domain stay those of the process's account for the lookups at the end.
            current.SID = "S-1-5-21-1";
            await users.AddDorriNoUser(new WindowsUser { SID = "S-1-5-21-2", Name = "anna", Domain = "vm", IsActive = true });
            // While the process's own account is not registered it may change no type, and a change made
            // for it (as the sync with Windows does) is recorded without who made it.
            Assert.Equal(HttpStatusCode.Unauthorized, await new UsersController().UpdateDorriNoUserType(new UpdateUserTypeRequest { UserDomain = "vm", UserName = "anna", NewType = UserType.Admin }));
            await users.AddDorriNoUser(new WindowsUser { SID = "S-1-5-21-3", Name = "bert", Domain = "vm", IsActive = true });
            // Called without a controller, so no acting user exists and the single history row has
            // no UpdatedByUser.
            await new UsersService().ChangeUserType("S-1-5-21-3", UserType.Terminated);
            Assert.Null(Assert.Single(new UsersHistoryRepository().GetUserHistory("vm", "bert")).UpdatedByUser);
            await users.AddDorriNoUser(current);
            // Promoting the process's own account through the service gives the following
            // controller calls a super admin as caller.
            await new UsersService().ChangeUserType(current.SID, UserType.SuperAdmin);

            // Terminated, used for the second registered user above, is not among the listed
            // types.
            Assert.Equal(new[] { "Disabled", "Active", "Admin", "SuperAdmin" }, new UsersController().GetDorriNoUserTypes().Select(t => t.Name));
            // Web API makes a controller (with its own contexts) per request.
            Assert.Equal(HttpStatusCode.OK, await new UsersController().UpdateDorriNoUserType(new UpdateUserTypeRequest { UserDomain = "vm", UserName = "anna", NewType = UserType.Admin }));
            // Repeating the same change now fails, since the user already holds that type.
            Assert.Equal(HttpStatusCode.BadRequest, await new UsersController().UpdateDorriNoUserType(new UpdateUserTypeRequest { UserDomain = "vm", UserName = "anna", NewType = UserType.Admin }));
            // Changing the caller's own type is refused even for the super admin.
            Assert.Equal(HttpStatusCode.Unauthorized, await new UsersController().UpdateDorriNoUserType(new UpdateUserTypeRequest { UserDomain = current.Domain, UserName = current.Name, NewType = UserType.Admin }));

            var anna = new UsersRepository().GetDorriNoUser("vm", "anna");
            Assert.Equal(UserType.Admin, anna.Type);
            // Version 1 shows exactly one change was stored; the refused calls added nothing.
            Assert.Equal(1, anna.Version);
            var history = Assert.Single(new UsersHistoryRepository().GetUserHistory("vm", "anna"));
            // The history row keeps the type held before the change, here Disabled, along with the
            // changed user's SID and the super admin as the one who made it.
            Assert.Equal(UserType.Disabled, history.Type);
            Assert.Equal("S-1-5-21-2", history.UserID);
            Assert.Equal(current.Name, history.UpdatedByUser.Name);
        }
    }

    [Collection("Database")]
    public class DatabaseBackupControllerTests
    {
        [Fact]
        public async Task Invalid_backup_names_are_refused_and_an_undefined_backup_type_gets_an_empty_answer()
        {
            var configuration = new DatabaseBackupConfigurationService(new ConfigurationRepository(new ConfigurationDbContext()));
            // Restores and backups resolve names against this folder.
            configuration.SetBackupLocation(Path.Combine(Path.GetTempPath(), "winservices-tests-backups"));
            var controller = new DatabaseBackupController(new DorriNoLocalBackupService(new ScheduledTaskService(), configuration),
                new DorriNoLocalRestoreService(configuration, new RestoreService()), configuration);

            // The first name lacks the expected backup form and the second adds a parent-folder
            // prefix to a valid-looking name; both must be refused the same way.
            foreach (var name in new[] { "notes.bak", "../DorriNoLocal_full.bak" })
            {
                var response = controller.RestoreBackup(name);
                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
                // The error text is read from the Message property of the JSON body.
                Assert.Equal("The backup you selected is invalid", (string)Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync())["Message"]);
            }
            var trigger = controller.TriggerBackup(DatabaseBackupType.Undefined);
            Assert.Equal(HttpStatusCode.OK, trigger.StatusCode);
            // An undefined type gives 200 with no body rather than an error, and GetBackup returns
            // null for it.
            Assert.Null(trigger.Content);
            Assert.Null(controller.GetBackup(DatabaseBackupType.Undefined));
        }
    }

    public class InstallerTests
    {
        [Fact]
        public void Switches_count_by_their_first_letter_and_values_keep_everything_after_the_first_equals_sign()
        {
            bool uninstall = false, help = false;
            int port = CommandLineParser.DefaultServicePort, webPort = CommandLineParser.DefaultWebPort;
            string language = CommandLineParser.DefaultLanguage, rule = null, hash = null;

            // "/install" counts as the install switch by its first letter; quotes around values
            // are stripped, and the hash keeps every '=' after the first.
            CommandLineParser.Parse(new[] { "/install", "/port=8443", "/l=\"sv\"", "/n=\"Lab rule\"", "/h=1000:c2FsdA==:aGFzaA==" }, ref uninstall, ref port, ref webPort, ref language, ref help, ref rule, ref hash);

            Assert.False(help);
            // The web port was not given, so it keeps its default of 7073.
            Assert.Equal((8443, 7073, "sv", "Lab rule", "1000:c2FsdA==:aGFzaA=="), (port, webPort, language, rule, hash));
            // The ref variables keep their values from the call above; asking for install and
            // uninstall together sets help.
            CommandLineParser.Parse(new[] { "/i", "/u" }, ref uninstall, ref port, ref webPort, ref language, ref help, ref rule, ref hash);
            Assert.True(help);
            // An unknown letter and an argument without a leading slash both throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => CommandLineParser.Parse(new[] { "/x" }, ref uninstall, ref port, ref webPort, ref language, ref help, ref rule, ref hash));
            Assert.Throws<ArgumentException>(() => CommandLineParser.Parse(new[] { "install" }, ref uninstall, ref port, ref webPort, ref language, ref help, ref rule, ref hash));
        }

        [Fact]
        public void The_config_writer_sets_the_app_settings_and_writes_the_front_end_settings()
        {
            var folder = Path.Combine(Path.GetTempPath(), "winservices-tests-installer-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            var config = Path.Combine(folder, "DorriNo.exe.config");
            // The starting config holds one key to be replaced and one that must survive
            // untouched.
            File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"ServicePort\" value=\"9093\" /><add key=\"Other\" value=\"x\" /></appSettings></configuration>");

            ConfigWriter.UpdateConfigFile(config, 8443, 7074, "sv");
            ConfigWriter.UpdateFrontendSettings(Path.Combine(folder, "app.settings.js"), 8443, 7074, "sv");

            var settings = System.Xml.Linq.XDocument.Load(config).Descendants("add").ToDictionary(a => (string)a.Attribute("key"), a => (string)a.Attribute("value"));
            // ServicePort is overwritten, Other is left as it was, and WebPort and Language are
            // added because they were absent.
            Assert.Equal(new Dictionary<string, string> { ["ServicePort"] = "8443", ["Other"] = "x", ["WebPort"] = "7074", ["Language"] = "sv" }, settings);
            // The script file did not exist before, so the writer creates it from the ports and
            // language.
            var script = File.ReadAllText(Path.Combine(folder, "app.settings.js"));
            Assert.Contains("gateway: \"https://localhost:8443/WebGateway/\"", script);
            Assert.Contains("web: \"https://localhost:7074/\"", script);
            Assert.Contains("language: \"sv\"", script);
        }
    }
}
