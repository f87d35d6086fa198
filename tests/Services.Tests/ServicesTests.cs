/*
 * Starts the configuration and event servers in-process over a fresh schema database and a Redis,
 * then checks them end to end through their own clients and plain HTTP. ServersFixture builds
 * everything once per test class in its constructor, in a fixed order: database, Redis,
 * configuration rows, configuration server, then event server. xunit hands that one instance to
 * ServersTests, so all its tests share the servers, the stored properties and the Redis. Dispose
 * stops the hosts and any Redis the fixture launched itself.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Tests;
using ConfigurationService.Client;
using ConfigurationService.Repository;
using ConfigurationService.Repository.Data;
using DorriNo.Common.Cipher;
using EventService.Client;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// A database of its own made from schema/Configuration.sql, Redis (DORRINO_REDIS, else a redis-server
    /// of its own), and both servers started in-process by their Startup, as their Programs do.
    /// </summary>
    public sealed class ServersFixture : IDisposable
    {
        /// <summary>
        /// Every started web host, disposed together when the fixture ends; the Redis process is
        /// held apart because it is killed rather than disposed.
        /// </summary>
        private readonly List<IDisposable> hosts = new List<IDisposable>();
        /// <summary>
        /// Null when DORRINO_REDIS named an existing Redis, so Dispose only kills a server this
        /// fixture started.
        /// </summary>
        private readonly Process redis;

        public ServersFixture()
        {
            Data.Tests.SchemaDatabase.Create(ConfigurationManager.ConnectionStrings["DatabaseConnectionString"].ConnectionString, "Configuration");

            var redisConnection = Environment.GetEnvironmentVariable("DORRINO_REDIS");
            if (redisConnection == null)
            {
                var port = LocalServer.FreePort();
                // The flags turn off RDB snapshots and the append-only file, so this throwaway
                // server writes nothing to disk; UseShellExecute false runs the executable
                // directly from the PATH.
                redis = Process.Start(new ProcessStartInfo("redis-server", $"--port {port} --save \"\" --appendonly no --loglevel warning") { UseShellExecute = false });
                redisConnection = "localhost:" + port;
                // redis-server takes a moment to listen, and waiting here keeps the servers below
                // from starting against a closed port.
                WaitForPort(port);
            }

            var repository = new ConfigurationRepository(new ConfigurationDbContext());
            // Both rows are written before either server starts; the Greeting row is the value the
            // first test reads back as "hello".
            repository.AddConfiguration(new Properties { Realm = "Cache", Name = "RedisCacheConnectionString", Value = redisConnection });
            repository.AddConfiguration(new Properties { Realm = "Tests", Name = "Greeting", Value = "hello" });

            // A fixed port, unlike the event server's free one, so another process already holding
            // 28081 makes this start fail for the whole class.
            ConfigurationUrl = "http://localhost:28081/";
            hosts.Add(WebApp.Start<ConfigurationService.Startup>(ConfigurationUrl));

            // Set before WebApp.Start below, so the instance is in place when the event server's
            // Startup runs.
            EventService.AppProperties.Instance = new EventService.AppProperties();
            EventUrl = $"http://localhost:{LocalServer.FreePort()}/";
            hosts.Add(WebApp.Start<EventService.Startup>(EventUrl));
        }

        public string ConfigurationUrl { get; }
        public string EventUrl { get; }

        private static void WaitForPort(int port)
        {
            // Up to 50 connection attempts 100 ms apart, about five seconds in all; if the port
            // never opens, the loop simply ends and the fixture carries on without an error.
            for (var i = 0; i < 50; i++)
            {
                try { using (new TcpClient("localhost", port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            // Hosts are disposed in the order they were started, the configuration server first.
            hosts.ForEach(h => h.Dispose());
            if (redis != null && !redis.HasExited)
                redis.Kill();
        }
    }

    public class ServersTests : IClassFixture<ServersFixture>
    {
        private readonly ServersFixture fixture;

        public ServersTests(ServersFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void A_stored_property_is_served_and_an_absent_one_gives_its_default()
        {
            var api = new ConfigurationServiceClient(fixture.ConfigurationUrl, fixture.ConfigurationUrl).NewPropertiesApi();

            Assert.Equal("hello", api.GetProperty(new PropertyDescriptor("Tests", "Greeting", "default")).StringValue());
            // A name that was never stored, in a realm that exists, yields the descriptor's own
            // default instead of an error.
            Assert.Equal("default", api.GetProperty(new PropertyDescriptor("Tests", "Absent", "default")).StringValue());
            Assert.Contains(api.GetProperties("Tests"), p => p.Name == "Greeting" && p.Value == "hello");
        }

        [Fact]
        public async Task An_event_sent_through_EventClient_reaches_the_subscriber_with_its_tenant()
        {
            // TrySetResult rather than SetResult, so a second delivery of the event does not throw
            // inside the subscriber's handler.
            var received = new TaskCompletionSource<JObject>();
            using (var subscriber = new LocalServer((request, response) =>
            {
                received.TrySetResult(JObject.Parse(Encoding.UTF8.GetString(LocalServer.ReadBody(request))));
                response.StatusCode = 204;
            }))
            {
                var builder = new ContainerBuilder();
                builder.RegisterModule(new EventServiceModule { ServiceUrl = fixture.EventUrl });
                // The serviceName given here is what arrives as ServiceName in the delivered
                // event, checked below.
                builder.RegisterType<EventClient>().AsImplementedInterfaces().WithParameter("serviceName", "Tests");
                var container = builder.Build();

                // EventClient.SubscribeToEvents does not wait; the test waits for the subscription before posting.
                await container.Resolve<IEventApi>().Subscribe("Tests", subscriber.Url + "api/events/callback");
                container.Resolve<IEventClient>().Event(EventType.Updated, "42", "Measurement", "anna", "t1");

                // Racing a 10 second delay turns an event that never arrives into a failed
                // assertion instead of a test that hangs.
                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(10000)));
                var dto = await received.Task;
                Assert.Equal("t1", (string)dto["TenantName"]);
                Assert.Equal("Tests", (string)dto["ServiceName"]);
                Assert.Equal("42", (string)dto["ItemData"]);
                Assert.Equal((int)EventType.Updated, (int)dto["EventType"]);
            }
        }

        [Fact]
        public async Task Requests_without_a_valid_cipher_token_are_refused()
        {
            // Built once and posted twice: the first post must be accepted, and the second,
            // carrying the same token, must be refused as reused.
            var token = "Cipher " + new CipherToken(null, null, null).GenerateTokenString(true);

            var noToken = await Post(null);
            var invalid = await Post("Cipher not-a-token");
            var first = await Post(token);
            // The verifier stores the token's id in Redis in the background.
            await Task.Delay(1000);
            var reused = await Post(token);

            // A missing header gives 403 while a malformed one gives 401, so the verifier tells
            // the two cases apart.
            Assert.Equal(HttpStatusCode.Forbidden, noToken);
            Assert.Equal(HttpStatusCode.Unauthorized, invalid);
            Assert.Equal(HttpStatusCode.NoContent, first);
            Assert.Equal(HttpStatusCode.Unauthorized, reused);
        }

        private async Task<HttpStatusCode> Post(string authorization)
        {
            using (var client = new HttpClient())
            {
                // The body is the smallest event the test needs; only the Authorization header
                // changes between calls.
                var request = new HttpRequestMessage(HttpMethod.Post, fixture.EventUrl + "api/events")
                {
                    Content = new StringContent("{\"ServiceName\":\"Tests\"}", Encoding.UTF8, "application/json")
                };
                // Added without validation so the custom Cipher scheme and the deliberately bad
                // value go out exactly as written.
                if (authorization != null)
                    request.Headers.TryAddWithoutValidation("Authorization", authorization);
                return (await client.SendAsync(request)).StatusCode;
            }
        }
    }
}
