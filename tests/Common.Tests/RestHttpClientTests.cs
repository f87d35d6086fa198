/*
 * Tests RestHttpClient's RestEase clients for ITestApi against a LocalServer whose handler either
 * echoes the request or answers with an error. The tests check which Authorization header is sent,
 * how non-success answers become HttpResponseException, and that bodies round-trip in each media
 * type. Tests that need a user token or a cipher token build the client from a RequestScope. In
 * that scope the IUserContext the test sets is the one the client reads.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Autofac.Core;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cipher;
using DorriNo.Common.Client;
using DorriNo.Common.Token;
using DorriNo.Common.Types;
using RestEase;
using Xunit;

namespace Common.Tests
{
    public class Item
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    public interface ITestApi
    {
        [Post("api/echo")]
        Task<Item> Echo([Body] Item item);
    }

    public class RestHttpClientTests
    {
        /// <summary>
        /// Registers the attributed types of UserContext's assembly and opens a scope tagged
        /// "AutofacWebRequest", so registrations bound to the request scope resolve inside it.
        /// </summary>
        private static ILifetimeScope RequestScope()
        {
            var builder = new ContainerBuilder();
            builder.RegisterAllAttributedTypes(new[] { typeof(UserContext).Assembly });
            return builder.Build().BeginLifetimeScope("AutofacWebRequest");
        }

        /// <summary>
        /// Echoes the body with its Content-Type and hands the Authorization header to the callback.
        /// </summary>
        private static LocalServer EchoServer(Action<string> authorization = null) => new LocalServer((req, resp) =>
        {
            // Gets null when the request has no Authorization header; the cipher test relies on
            // that null.
            authorization?.Invoke(req.Headers["Authorization"]);
            // The echo keeps the request's Content-Type, so the client reads the answer with the
            // same formatter it wrote the body with.
            LocalServer.Write(resp, 200, req.ContentType, LocalServer.ReadBody(req));
        });

        [Fact]
        public async Task SendsTheUsersBearerToken()
        {
            string authorization = null;
            using (var server = EchoServer(a => authorization = a))
            using (var scope = RequestScope())
            {
                // The token set on the scope's user context is expected on the wire as "Bearer
                // user-token".
                scope.Resolve<IUserContext>().Token = "user-token";
                var api = RestHttpClient.GetClient<ITestApi>(scope, server.Url, "application/json");

                var item = await api.Echo(new Item { Name = "a", Count = 1 });

                Assert.Equal("Bearer user-token", authorization);
                Assert.Equal("a", item.Name);
            }
        }

        [Fact]
        public async Task SendsAOneUseCipherTokenOnlyWhenAskedAndNoUserToken()
        {
            // A non-null start value tells "the callback never ran" apart from "it ran with no
            // header": after the first call it must have become null.
            string authorization = "unset";
            using (var server = EchoServer(a => authorization = a))
            using (var scope = RequestScope())
            {
                await RestHttpClient.GetClient<ITestApi>(scope, server.Url, "application/json").Echo(new Item());
                Assert.Null(authorization);

                // A TypedParameter of bool true asks for a cipher token; the first call above has
                // neither it nor a user token and sends no Authorization header.
                var cipherFlag = new Parameter[] { new TypedParameter(typeof(bool), true) };
                await RestHttpClient.GetClient<ITestApi>(scope, server.Url, "application/json", cipherFlag).Echo(new Item());

                Assert.StartsWith("Cipher ", authorization);
                // The rest of the header must parse as a CipherToken with an id and a timestamp
                // under a minute old, the window Store.IsSignedIn also accepts.
                var token = new CipherToken(null, null, null).FromTokenString(authorization.Substring("Cipher ".Length));
                Assert.False(string.IsNullOrEmpty(token.Id));
                Assert.True(token.VerifyTimestamp(TimeSpan.FromMinutes(1)));
            }
        }

        [Fact]
        public async Task NonSuccessAnswerThrowsWithTheServersMessage()
        {
            using (var server = new LocalServer((req, resp) => LocalServer.WriteJson(resp, 404, "{\"message\":\"No such item\"}")))
            {
                // This overload takes no scope, and false leaves out the cipher token, so no
                // Authorization header is sent.
                var api = RestHttpClient.GetClient<ITestApi>(server.Url, "application/json", false);

                var e = await Assert.ThrowsAsync<HttpResponseException>(() => api.Echo(new Item()));

                Assert.Equal(HttpStatusCode.NotFound, e.Response.StatusCode);
                // The JSON "message" of the error answer is expected as the Message of a
                // DefaultMessageResponseDto in the exception's ObjectContent.
                Assert.Equal("No such item", ((DefaultMessageResponseDto)((ObjectContent)e.Response.Content).Value).Message);
            }
            // An error page that is not JSON gives its status too, with the page as the message.
            using (var server = new LocalServer((req, resp) => LocalServer.Write(resp, 502, "text/html", System.Text.Encoding.UTF8.GetBytes("<html>Bad gateway</html>"))))
            {
                var e = await Assert.ThrowsAsync<HttpResponseException>(() => RestHttpClient.GetClient<ITestApi>(server.Url, "application/json", false).Echo(new Item()));

                Assert.Equal(HttpStatusCode.BadGateway, e.Response.StatusCode);
                Assert.Equal("<html>Bad gateway</html>", ((DefaultMessageResponseDto)((ObjectContent)e.Response.Content).Value).Message);
            }
        }

        [Fact]
        public async Task ValidationErrorsKeepTheFirstMessagePerField()
        {
            // "item.Name" has two messages; the thrown HttpError's ModelState is expected to keep
            // only the first, "Required".
            const string body = "{\"Message\":\"invalid\",\"ModelState\":{\"item.Name\":[\"Required\",\"Too long\"]}}";
            using (var server = new LocalServer((req, resp) => LocalServer.WriteJson(resp, 400, body)))
            {
                var api = RestHttpClient.GetClient<ITestApi>(server.Url, "application/json", false);

                var e = await Assert.ThrowsAsync<HttpResponseException>(() => api.Echo(new Item()));

                var error = (HttpError)((ObjectContent)e.Response.Content).Value;
                Assert.Equal(new[] { "Required" }, ((HttpError)error["ModelState"])["item.Name"]);
            }
        }

        /// <summary>
        /// Each media type must write and read Item unchanged, e.g. Name "spectrum" and Count 42
        /// come back as sent.
        /// </summary>
        [Theory]
        [InlineData("application/json")]
        [InlineData("application/bson")]
        [InlineData("application/xml")]
        [InlineData("application/x-msgpack")]
        public async Task EachMediaTypeRoundTrips(string mediaType)
        {
            using (var server = EchoServer())
            {
                var api = RestHttpClient.GetClient<ITestApi>(server.Url, mediaType, false);

                var item = await api.Echo(new Item { Name = "spectrum", Count = 42 });

                Assert.Equal("spectrum", item.Name);
                Assert.Equal(42, item.Count);
            }
        }
    }
}
