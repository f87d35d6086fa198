// Stand-in for Microsoft.AspNet.SignalR (Owin hosting): MapSignalR and the browser connection.
//
// Wire: GET {base}/signalr/connect answers a server-sent event stream (text/event-stream). Its first
// event is {"C":"<connectionId>"}: the id to pass to Groups.Add/Remove (007: POST api/events/subscribe
// ?connectionId=...). Each later event is one client call {"H":"<HubClass>","M":"<Method>","A":[<args>]}.
// A browser reads it with new EventSource(base + "/signalr/connect").
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.Owin;

namespace Owin
{
    public static class OwinExtensions
    {
        public static IAppBuilder MapSignalR(this IAppBuilder app)
        {
            return app.Map("/signalr", branch => branch.Use(new Func<OwinMiddleware, OwinMiddleware>(next => new ConnectMiddleware(next))));
        }
    }

    /// <summary>Holds each GET connect request open as a connection until a write to it fails.</summary>
    internal class ConnectMiddleware : OwinMiddleware
    {
        public ConnectMiddleware(OwinMiddleware next) : base(next) { }

        public override async Task Invoke(IOwinContext context)
        {
            if (context.Request.Method != "GET" || context.Request.Path.Value != "/connect")
            {
                await Next.Invoke(context);
                return;
            }
            var response = context.Response;
            response.Headers["Content-Type"] = "text/event-stream";
            response.Headers["Cache-Control"] = "no-cache";
            response.Headers["Transfer-Encoding"] = "chunked";
            var connection = new Connection(Guid.NewGuid().ToString("N"), response.Body);
            ConnectionManager.Connections[connection.Id] = connection;
            connection.Send("{\"C\":\"" + connection.Id + "\"}");
            await connection.Closed;
        }
    }
}

namespace Microsoft.AspNet.SignalR
{
    internal class Connection
    {
        private readonly Stream body;
        private readonly TaskCompletionSource<bool> closed = new TaskCompletionSource<bool>();

        public Connection(string id, Stream body)
        {
            Id = id;
            this.body = body;
        }

        public string Id { get; }
        public ConcurrentDictionary<string, bool> Groups { get; } = new ConcurrentDictionary<string, bool>();
        public Task Closed => closed.Task;

        /// <summary>Writes one event; a connection that cannot be written to is dropped.</summary>
        public void Send(string json)
        {
            var bytes = Encoding.UTF8.GetBytes("data: " + json.Replace("\r\n", "\n").Replace("\n", "\ndata: ") + "\n\n");
            lock (this)
            {
                try
                {
                    body.Write(bytes, 0, bytes.Length);
                    body.Flush();
                }
                catch (Exception)
                {
                    Connection removed;
                    ConnectionManager.Connections.TryRemove(Id, out removed);
                    closed.TrySetResult(true);
                }
            }
        }
    }
}
