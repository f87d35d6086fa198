/*
 * Runs end-to-end tests against one GatewayHost that xUnit creates once for the class and shares
 * across all its tests. Each test signs in through host.Client, which posts a login and keeps the
 * returned bearer token. The tests then drive the gateway over HTTP. They check its answers, the
 * calls recorded at the back-end listener, the mails taken from the shared SMTP queue, and the
 * last case report update. State persists across tests, so each test that adds a user uses its own
 * user name.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using static WebGateway.Tests.GatewayHost;

namespace WebGateway.Tests
{
    /// <summary>
    /// The fixture is built before the first test and disposed after the last one. Users, mails and
    /// recorded calls therefore carry over between tests.
    /// </summary>
    public class GatewayTests : IClassFixture<GatewayHost>
    {
        private readonly GatewayHost host;

        public GatewayTests(GatewayHost host)
        {
            this.host = host;
        }

        [Fact]
        public async Task LoginGivesTenantDataAndLogoutEndsTheToken()
        {
            var anonymous = await host.Client();
            // A wrong password must give 401 rather than an error or an empty success.
            Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.PostAsync("api/user/login", Json(new { User = "admin", Password = "wrong" }))).StatusCode);

            // The raw login answer is parsed here because Client keeps only the token, not the
            // tenant fields.
            var login = JObject.Parse(await (await anonymous.PostAsync("api/user/login", Json(new { User = "admin", Password = "admin" }))).Content.ReadAsStringAsync());
            Assert.Equal("local", (string)login["currentTenant"]["id"]);
            Assert.Equal(0, (int)login["tenant"]["balance"]);

            // This client's own token is the one the logout below ends.
            var admin = await host.Client("admin");
            var tenant = JObject.Parse(await admin.GetStringAsync("api/user/tenantData"));
            Assert.Equal(0, (int)tenant["balance"]);
            (await admin.GetAsync("api/user/logout")).EnsureSuccessStatusCode();
            // Logout does not wait for the sign-in service, so the token ends a moment later.
            var status = HttpStatusCode.OK;
            // The check is tried up to 20 times, 100 ms apart, for about two seconds. The loop
            // stops as soon as 401 comes back, and the delay runs only after a failed try.
            for (var i = 0; i < 20 && status != HttpStatusCode.Unauthorized; i++, await Task.Delay(100))
                status = (await admin.GetAsync("api/user/tenantData")).StatusCode;
            Assert.Equal(HttpStatusCode.Unauthorized, status);
        }

        [Fact]
        public async Task AddedUserGetsAMailAndSetsItsPasswordWithTheToken()
        {
            var admin = await host.Client("admin");
            // The assertions below on the English greeting rely on the language given in the
            // query.
            var added = await admin.PostAsync("api/user?language=en_gb", Json(new { UserName = "newuser", Email = "newuser@localhost" }));
            Assert.True(HttpStatusCode.OK == added.StatusCode, await added.Content.ReadAsStringAsync());

            string mail;
            // The wait is up to 10 seconds for the SMTP listener. Mails are kept in arrival order,
            // so this takes the oldest mail not yet taken.
            Assert.True(host.Mails.TryTake(out mail, 10000));
            var body = DecodeHtmlPart(mail);
            Assert.Contains("Hello newuser", body);
            Assert.Contains("cid:logo", body);
            // The token is whatever follows changePassword/ up to a quote or "<". The link base is
            // the Web/Url value the host serves to the gateway.
            var token = Regex.Match(body, "http://web.example/changePassword/([^\"<]+)").Groups[1].Value;
            // An anonymous lookup of the token must give back the user name under "data".
            Assert.Equal("newuser", (string)JObject.Parse(await (await host.Client()).GetStringAsync("api/user/confirmationtoken/" + token))["data"]);

            var anonymous = await host.Client();
            (await anonymous.PostAsync("api/user/setPasswordWithToken", Json(new { Token = token, NewPassword = "newuser" }))).EnsureSuccessStatusCode();
            // Client throws on a failed login, so signing in as newuser proves the password was
            // set.
            await host.Client("newuser");
        }

        [Fact]
        public async Task PasswordIsResetWithTheMailedTokenNotSignedInAndTheResetIsAudited()
        {
            var admin = await host.Client("admin");
            (await admin.PostAsync("api/user", Json(new { UserName = "forgetful", Email = "forgetful@localhost" }))).EnsureSuccessStatusCode();
            string mail;
            // The welcome mail is taken first, so the next take gets the reset mail.
            Assert.True(host.Mails.TryTake(out mail, 10000));

            // The real audit service replaces the back-end audit address only inside this block,
            // so the entry check must stay within it.
            using (var auditLog = host.RealAuditLog())
            {
                var anonymous = await host.Client();
                (await anonymous.PostAsync("api/user/forgetful/passwordchange", null)).EnsureSuccessStatusCode();
                Assert.True(host.Mails.TryTake(out mail, 10000));
                var token = Regex.Match(DecodeHtmlPart(mail), "changePassword/([^\"<]+)").Groups[1].Value;
                var reset = await anonymous.PostAsync("api/user/setPasswordWithToken", Json(new { Token = token, NewPassword = "forgetful" }));

                // A successful reset answers 204; on failure, the response body becomes the
                // assertion message.
                Assert.True(HttpStatusCode.NoContent == reset.StatusCode, await reset.Content.ReadAsStringAsync());
                await host.Client("forgetful");
                // The reset was requested without a sign-in, so the audited initiator type must be
                // None.
                Assert.Contains(auditLog.Entries(), e => e.Operation == "SetPasswordWithConfirmationToken" && e.Initiator.Type == AuditLogService.Dto.ActorTypes.None);
            }
        }

        [Fact]
        public async Task AdminRoleIsGivenOnAddAndTakenOnUpdate()
        {
            var admin = await host.Client("admin");
            var text = await (await admin.PostAsync("api/user?admin=true", Json(new { UserName = "newadmin", Email = "newadmin@localhost" }))).Content.ReadAsStringAsync();
            var id = (int)JObject.Parse(text)["id"];
            var user = JObject.Parse(await admin.GetStringAsync($"api/user/{id}"));
            // The role names are sorted, so the check does not depend on the order the gateway
            // returns them in.
            Assert.Equal(new[] { "Admin", "User" }, user["roles"].Select(r => (string)r["name"]).OrderBy(n => n));

            (await admin.PutAsync($"api/user/{id}?admin=false", Json(user))).EnsureSuccessStatusCode();
            user = JObject.Parse(await admin.GetStringAsync($"api/user/{id}"));
            Assert.Equal(new[] { "User" }, user["roles"].Select(r => (string)r["name"]));

            (await admin.PostAsync("api/roles", Json(new { Name = "Reviewer", Context = "local" }))).EnsureSuccessStatusCode();
        }

        [Fact]
        public async Task CustomLogoIsStoredByAnAdminAndRead()
        {
            var logo = new byte[] { 137, 80, 78, 71, 1, 2, 3 };
            // A multipart content is used up once it is sent, so a new one is built for the admin
            // upload.
            var upload = new MultipartFormDataContent { { new ByteArrayContent(logo), "file", "customLogo.png" } };
            // An ordinary user's upload must be refused with 401.
            Assert.Equal(HttpStatusCode.Unauthorized, (await (await host.Client("user")).PostAsync("api/content/customLogo.png", upload)).StatusCode);

            var admin = await host.Client("admin");
            upload = new MultipartFormDataContent { { new ByteArrayContent(logo), "file", "customLogo.png" } };
            (await admin.PostAsync("api/content/customLogo.png", upload)).EnsureSuccessStatusCode();
            // The read uses an anonymous client with the token in the query, not in a header.
            var token = admin.DefaultRequestHeaders.Authorization.Parameter;
            Assert.Equal(logo, await (await host.Client()).GetByteArrayAsync("api/content/customLogo.png?token=" + token));
            Assert.Equal("api/content/customLogo.png", (string)JObject.Parse(await admin.GetStringAsync("api/user/tenantData"))["customLogoPath"]);
        }

        [Fact]
        public async Task EventsReachTheBrowsersOfTheirTenant()
        {
            // EventConfig subscribes to the event service when the gateway starts. Reached polls
            // for up to five seconds, and the callback URL is escaped so it matches the recorded
            // query.
            Assert.True(await host.Reached("POST /EventService/api/events/subscribe/WebApp%20Gateway?callbackUrl=" + Uri.EscapeDataString(host.Url + "api/events/callback")));

            var admin = await host.Client("admin");
            // ResponseHeadersRead returns while the connection stays open, so its "data: " lines
            // can be read as they arrive.
            var stream = new StreamReader(await (await admin.GetAsync("signalr/connect", HttpCompletionOption.ResponseHeadersRead)).Content.ReadAsStreamAsync());
            // The "C" value of the first message is what the gateway's subscribe call takes as the
            // connection id.
            var connectionId = (string)JObject.Parse(await Next(stream))["C"];
            (await admin.PostAsync("api/events/subscribe?connectionId=" + connectionId, new StringContent(""))).EnsureSuccessStatusCode();

            var eventService = await host.Client();
            (await eventService.PostAsync("api/events/callback", Json(new { ServiceName = "Measurement Service", ItemType = "Measurement", ItemData = "other", TenantName = "other" }))).EnsureSuccessStatusCode();
            (await eventService.PostAsync("api/events/callback", Json(new { ServiceName = "Measurement Service", ItemType = "Measurement", ItemData = "m1", TenantName = "local" }))).EnsureSuccessStatusCode();
            // The event for tenant "other" is posted first. If it reached this browser, this next
            // message would not carry m1.
            var call = JObject.Parse(await Next(stream));
            Assert.Equal("EventHub", (string)call["H"]);
            Assert.Equal("Event", (string)call["M"]);
            Assert.Equal("m1", (string)call["A"][0]["itemData"]);
        }

        /// <summary>
        /// Each case pairs a gateway route with the call it must produce under that back end's base
        /// path. Some routes are renamed on the way, such as caseReport/list becoming caseReport.
        /// </summary>
        [Theory]
        [InlineData("GET", "api/indicators/ind1", "GET /IndicatorService/api/indicators/ind1")]
        [InlineData("GET", "api/measurements/m1", "GET /MeasurementService/api/measurements/m1")]
        [InlineData("GET", "api/caseReport/list", "GET /CaseReportService/api/caseReport")]
        [InlineData("GET", "api/auditLog/entries", "GET /AuditLogService/api/auditLog/entries")]
        [InlineData("GET", "api/winlogs/list", "GET /WindowsLog/api/winlogs/list")]
        [InlineData("GET", "api/WindowsUser/GetDorriNoUsers", "GET /WindowsUsers/api/users/GetDorriNoUsers")]
        [InlineData("GET", "api/databasebackup/getbackup?backupType=Full", "GET /DatabaseBackupService/api/databasebackup/getbackup?backupType=Full")]
        public async Task ForwardsReachTheirService(string method, string route, string call)
        {
            var admin = await host.Client("admin");
            await admin.SendAsync(new HttpRequestMessage(new HttpMethod(method), route));
            // On failure, the message lists every call recorded so far.
            Assert.True(await host.Reached(call), string.Join("\n", host.Calls));
        }

        [Fact]
        public async Task LibraryShowsItsCostAndSynchronizingPastTheBalanceIsRefused()
        {
            var admin = await host.Client("admin");
            var library = JObject.Parse(await admin.GetStringAsync("api/libraries/lib1/1"));
            // The back end lists two licensed items for lib1/1, and the cost of 2 matches that
            // count.
            Assert.Equal(2, (int)library["costToUse"]);

            var synchronize = await admin.PostAsync("api/libraries/synchronize", Json(new { LibraryIds = new[] { "lib1/1" }, IndicatorIds = new[] { "ind1" } }));
            // The tenant's balance is 0, as the login test shows, so a cost of 2 must be refused
            // with 402.
            Assert.True(HttpStatusCode.PaymentRequired == synchronize.StatusCode, await synchronize.Content.ReadAsStringAsync());
            // The refusal must come before anything is sent to the indicator service.
            Assert.False(host.Called("PUT /IndicatorService/api/indicatorLibraries/sendToIndicator"));
        }

        [Fact]
        public async Task LicensedItemsSpectrumIsNotExported()
        {
            var admin = await host.Client("admin");
            (await admin.PostAsync("api/libraries/lib1/items", Json(new { LibraryItemSource = "SpecStore", ObjectIds = new[] { "a" } }))).EnsureSuccessStatusCode();

            // Item a is licensed in the back end's answers, so its spectrum export is forbidden,
            // while the export for m1 succeeds.
            Assert.Equal(HttpStatusCode.Forbidden, (await admin.GetAsync("api/libraries/lib1/1/items/a/processedSpectrum/Csv")).StatusCode);
            (await admin.GetAsync("api/libraries/lib1/1/items/m1/processedSpectrum/Csv")).EnsureSuccessStatusCode();
        }

        [Fact]
        public async Task ImageCaptureKeepsItsQuantitiesWhenWrittenBack()
        {
            var admin = await host.Client("admin");
            var capture = JObject.Parse(await admin.GetStringAsync("api/imageCapture/ic1"));
            capture["notes"] = "edited";
            (await admin.PutAsync("api/imageCapture", Json(capture))).EnsureSuccessStatusCode();

            capture = JObject.Parse(await admin.GetStringAsync("api/imageCapture/ic1"));
            // The back end stores CaptureHeight 0.33 and Current 0.002. The gateway shows them as
            // 330 and 2, and re-reading after the PUT shows whether they survived the round trip.
            Assert.Equal(330, (double)capture["captureHeightMillimetres"]);
            Assert.Equal(2, (double)capture["currentMilliamps"]);
            Assert.Equal("edited", (string)capture["notes"]);
        }

        [Fact]
        public async Task ACaseReportIsReadWithItsVersionAndUpdatedKeepingItsPinnedItemVersions()
        {
            var admin = await host.Client("admin");
            var report = JObject.Parse(await admin.GetStringAsync("api/caseReport/cr1"));
            // The back end answers version 2, with one item pinned at version 3.
            Assert.Equal(2, (int)report["version"]);

            report["tag"] = "edited";
            (await admin.PutAsync("api/caseReport", Json(report))).EnsureSuccessStatusCode();
            // CaseReportUpdate holds the body the gateway sent in its PUT. The item's version 3
            // must still be in it.
            Assert.Equal(3, (int?)JObject.Parse(host.CaseReportUpdate).SelectToken("Items[0].Version"));
        }

        [Fact]
        public async Task NewsComeFromTheContentServerWithTheFirstPostTwice()
        {
            var news = JArray.Parse(await (await host.Client()).GetStringAsync("api/content/news"));
            // The id list is compared in order, including the first post appearing twice.
            Assert.Equal(new[] { "101", "101", "102", "103" }, news.Select(n => (string)n["id"]));
            Assert.Equal("Substance libraries updated", (string)news[0]["title"]);
            Assert.NotNull((string)news[0]["content"]);
            // Only the first of the two entries for post 101 carries content.
            Assert.Null((string)news[1]["content"]);
        }

        /// <summary>The HTML part of a MIME mail (base64, as Mono writes it).</summary>
        private static string DecodeHtmlPart(string mail)
        {
            // After the text/html headers ending in base64 and an optional blank line, the base64
            // characters are taken lazily up to the line that starts the next "--" boundary.
            var body = Regex.Match(mail, @"text/html.*?base64\r?\n(?:\r?\n)?(?<b>[A-Za-z0-9+/=\r\n]+?)\r?\n--", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["b"].Value;
            // The line breaks inside the base64 text are removed before decoding.
            return Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\r", "").Replace("\n", "")));
        }

        private static async Task<string> Next(StreamReader reader)
        {
            var line = reader.ReadLineAsync();
            // Assert.Same fails if the 10-second delay finishes before a line arrives.
            Assert.Same(line, await Task.WhenAny(line, Task.Delay(10000)));
            // The line after each data line is skipped, on the basis that it is the blank
            // separator between events.
            await reader.ReadLineAsync();
            // The "data: " prefix is removed, leaving the JSON payload.
            return line.Result.Substring("data: ".Length);
        }
    }
}
