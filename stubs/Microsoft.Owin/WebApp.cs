// Stand-in for Microsoft.Owin.Hosting and Microsoft.Owin.Host.HttpListener: starts the pipeline on System.Net.HttpListener.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Owin;

namespace Microsoft.Owin.Hosting
{
    /// <summary>
    /// Carries only Urls, unlike Microsoft.Owin.Hosting's StartOptions, which also has Port,
    /// AppStartup, ServerFactory and Settings, and a parameterless constructor.
    /// </summary>
    public class StartOptions
    {
        public StartOptions(string url)
        {
            Urls.Add(url);
        }

        public IList<string> Urls { get; } = new List<string>();
    }

    public static class WebApp
    {
        /// <summary>Runs TStartup.Configuration(IAppBuilder), then listens on url.</summary>
        public static IDisposable Start<TStartup>(string url)
        {
            var startup = Activator.CreateInstance<TStartup>();
            // Only an instance method void Configuration(IAppBuilder) binds here, and a static one
            // throws ArgumentException. The Katana startup loader also accepts a static
            // Configuration method.
            return Start(new StartOptions(url), (Action<IAppBuilder>)Delegate.CreateDelegate(typeof(Action<IAppBuilder>), startup, "Configuration"));
        }

        /// <summary>
        /// Builds the pipeline with startup, then listens on every URL of the options until disposed.
        /// A listener that cannot start throws TargetInvocationException (the standalone app reads it
        /// as "another application listens on the port").
        /// </summary>
        public static IDisposable Start(StartOptions options, Action<IAppBuilder> startup)
        {
            var app = new AppBuilder(new Dictionary<string, object>());
            startup(app);
            return new ListenerHost(options.Urls, app.Build());
        }
    }

    internal class ListenerHost : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly OwinMiddleware app;
        private readonly List<string> basePaths = new List<string>();

        public ListenerHost(IEnumerable<string> urls, OwinMiddleware app)
        {
            this.app = app;
            foreach (var url in urls)
            {
                var prefix = url.EndsWith("/") ? url : url + "/";
                listener.Prefixes.Add(prefix);
                var hostStart = prefix.IndexOf("://", StringComparison.Ordinal) + 3;
                basePaths.Add(prefix.Substring(prefix.IndexOf('/', hostStart)).TrimEnd('/'));
            }
            try
            {
                listener.Start();
            }
            catch (HttpListenerException e)
            {
                listener.Close();
                throw new TargetInvocationException(e);
            }
            Task.Run(Listen);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                var serving = Task.Run(() => Serve(context));
            }
        }

        private async Task Serve(HttpListenerContext listenerContext)
        {
            var listenerRequest = listenerContext.Request;
            var listenerResponse = listenerContext.Response;
            var path = Uri.UnescapeDataString(listenerRequest.Url.AbsolutePath);
            var basePath = basePaths
                .Where(b => path.Equals(b, StringComparison.OrdinalIgnoreCase) || path.StartsWith(b + "/", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(b => b.Length).First();

            var context = new OwinContext();
            var request = context.Request;
            request.Method = listenerRequest.HttpMethod;
            request.Scheme = listenerRequest.Url.Scheme;
            request.Host = listenerRequest.Url.Host;
            request.Port = listenerRequest.Url.Port;
            request.PathBase = new PathString(basePath);
            request.Path = new PathString(path.Substring(basePath.Length));
            request.QueryString = listenerRequest.Url.Query.TrimStart('?');
            request.Protocol = "HTTP/" + listenerRequest.ProtocolVersion;
            request.Body = listenerRequest.InputStream;
            request.RemoteIpAddress = listenerRequest.RemoteEndPoint?.Address.ToString();
            foreach (string name in listenerRequest.Headers)
            {
                request.Headers[name] = listenerRequest.Headers[name];
            }

            var response = context.Response;
            var body = new HeaderSendingStream(listenerResponse.OutputStream, () => SendHeaders(response, listenerResponse));
            response.Body = body;
            try
            {
                await app.Invoke(context);
                body.EnsureHeadersSent();
                listenerResponse.Close();
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                if (body.HeadersSent)
                {
                    listenerResponse.Abort();
                    return;
                }
                listenerResponse.StatusCode = 500;
                listenerResponse.Close();
            }
        }

        private static void SendHeaders(OwinResponse response, HttpListenerResponse listenerResponse)
        {
            response.FireSendingHeaders();
            listenerResponse.StatusCode = response.StatusCode;
            var chunked = response.Headers.ContainsKey("Transfer-Encoding");
            listenerResponse.SendChunked = chunked;
            foreach (var header in response.Headers)
            {
                if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                {
                    if (!chunked)
                    {
                        listenerResponse.ContentLength64 = long.Parse(header.Value[0]);
                    }
                }
                else if (!header.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (var value in header.Value)
                    {
                        listenerResponse.Headers.Add(header.Key, value);
                    }
                }
            }
        }

        /// <summary>The response body: sends the status and headers before the first byte.</summary>
        private class HeaderSendingStream : Stream
        {
            private readonly Stream inner;
            private readonly Action sendHeaders;

            public HeaderSendingStream(Stream inner, Action sendHeaders)
            {
                this.inner = inner;
                this.sendHeaders = sendHeaders;
            }

            public bool HeadersSent { get; private set; }

            public void EnsureHeadersSent()
            {
                if (!HeadersSent)
                {
                    HeadersSent = true;
                    sendHeaders();
                }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                EnsureHeadersSent();
                inner.Write(buffer, offset, count);
            }

            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                EnsureHeadersSent();
                return inner.WriteAsync(buffer, offset, count, cancellationToken);
            }

            public override void Flush()
            {
                EnsureHeadersSent();
                inner.Flush();
            }

            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
