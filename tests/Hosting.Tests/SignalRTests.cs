using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Common.Tests;
using Microsoft.AspNet.SignalR;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Owin;
using Xunit;

namespace Hosting.Tests
{
    public class TestEvent
    {
        public string Name { get; set; }
    }

    public interface ITestClient
    {
        void Event(TestEvent data);
    }

    public class TestHub : Hub<ITestClient>
    {
    }

    public class SignalRTests
    {
        [Fact]
        public async Task GroupCallsReachOnlyConnectionsInTheGroup()
        {
            var url = $"http://localhost:{LocalServer.FreePort()}/";
            using (WebApp.Start(new StartOptions(url), app => app.MapSignalR()))
            {
                var a = await Connect(url);
                var b = await Connect(url);
                var settings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
                GlobalHost.DependencyResolver.Register(typeof(JsonSerializer), () => JsonSerializer.Create(settings));
                var hub = GlobalHost.ConnectionManager.GetHubContext<TestHub, ITestClient>();

                await hub.Groups.Add(a.Item2, "tenant");
                hub.Clients.Group("tenant").Event(new TestEvent { Name = "one" });
                hub.Clients.All.Event(new TestEvent { Name = "two" });
                Assert.Equal("{\"H\":\"TestHub\",\"M\":\"Event\",\"A\":[{\"name\":\"one\"}]}", await Next(a.Item1));
                Assert.Contains("two", await Next(a.Item1));
                Assert.Contains("two", await Next(b.Item1));

                await hub.Groups.Remove(a.Item2, "tenant");
                hub.Clients.Group("tenant").Event(new TestEvent { Name = "three" });
                hub.Clients.All.Event(new TestEvent { Name = "four" });
                Assert.Contains("four", await Next(a.Item1));
            }
        }

        /// <summary>Opens the event stream; its first event carries the connection id.</summary>
        private static async Task<Tuple<StreamReader, string>> Connect(string url)
        {
            var response = await new HttpClient().GetAsync(url + "signalr/connect", HttpCompletionOption.ResponseHeadersRead);
            var reader = new StreamReader(await response.Content.ReadAsStreamAsync());
            var first = await Next(reader);
            return Tuple.Create(reader, first.Substring(6, first.Length - 8));
        }

        private static async Task<string> Next(StreamReader reader)
        {
            var line = reader.ReadLineAsync();
            Assert.Same(line, await Task.WhenAny(line, Task.Delay(10000)));
            Assert.Equal("", await reader.ReadLineAsync());
            return line.Result.Substring("data: ".Length);
        }
    }
}
