/*
 * Runs an HTTP server on localhost for tests, so that code under test can call real URLs and get
 * canned answers. The constructor starts the listener and then a background loop. The loop takes
 * one request at a time, passes it to the handler and closes the response. The static helpers give
 * handlers a quick way to write a status with a body, to echo a properties lookup, or to read a
 * request body. Dispose closes the listener, which ends the loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Common.Tests
{
    /// <summary>
    /// An HTTP listener on a free localhost port; each request is answered by the given handler.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Action<HttpListenerRequest, HttpListenerResponse> handler;

        /// <summary>
        /// The port comes from FreePort, so parallel servers in one test run do not need fixed
        /// numbers; HttpListener prefixes must end with a slash.
        /// </summary>
        public LocalServer(Action<HttpListenerRequest, HttpListenerResponse> handler) : this($"http://localhost:{FreePort()}/", handler)
        {
        }

        public LocalServer(string url, Action<HttpListenerRequest, HttpListenerResponse> handler)
        {
            this.handler = handler;
            Url = url;
            listener.Prefixes.Add(Url);
            // Start runs before Task.Run so the loop sees IsListening as true; the other way
            // round, it could exit at once.
            listener.Start();
            Task.Run(Loop);
        }

        public string Url { get; }

        public static int FreePort()
        {
            // Port 0 lets the OS choose an unused loopback port, which is read back and released
            // for the HTTP listener to bind.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static void Write(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            // The length is set before the first write because HttpListener sends the headers when
            // the body starts.
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        public static void WriteJson(HttpListenerResponse response, int status, string json) =>
            Write(response, status, "application/json", Encoding.UTF8.GetBytes(json));

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContextAsync throws once Dispose has closed the listener, and returning ends
                // the loop.
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                try { handler(ctx.Request, ctx.Response); }
                catch (Exception) { ctx.Response.StatusCode = 500; }
                ctx.Response.Close();
            }
        }

        /// <summary>A stand-in ConfigurationService: answers properties/{realm}/{name} from the dictionary (else 404), a realm's list with [].</summary>
        public static Action<HttpListenerRequest, HttpListenerResponse> Properties(System.Collections.Generic.IDictionary<string, string> properties) => (request, response) =>
        {
            // For example, "/properties/Services/Url" gives the key "Services/Url" and
            // "/properties/Services" gives "Services"; a shorter path makes Substring throw, and
            // the loop answers that with 500.
            var key = Uri.UnescapeDataString(request.Url.AbsolutePath).Substring("/properties/".Length);
            if (properties.TryGetValue(key, out var value))
                WriteJson(response, 200, Newtonsoft.Json.JsonConvert.SerializeObject(new { Realm = key.Split('/')[0], Name = key.Split('/')[1], Value = value }));
            else if (!key.Contains("/"))
                WriteJson(response, 200, "[]");
            else
                response.StatusCode = 404;
        };

        public static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public void Dispose() => listener.Close();
    }
}
