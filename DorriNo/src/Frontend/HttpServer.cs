/*
 * Serves the frontend's files from the configured web root over HTTP on localhost, so the embedded
 * browser can load them. Start registers the port and starts one thread that keeps a single
 * asynchronous accept pending. Each accepted request runs ListenerCallback on a callback thread,
 * which maps the URL to a file under the root and writes it back. The busy semaphore limits
 * concurrent callbacks to maxThreads, and the stop and idle events let Stop end the accept loop
 * and wait for running callbacks. Start can succeed only once per instance, because listenerThread
 * is created once and a Thread cannot be started twice.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Net;
using System.Threading;
using System.Web;
using System.Windows;
using DorriNo.Common.Autofac;
using DorriNo.StandaloneApp.Backend;
using DorriNo.StandaloneApp.Properties;
using log4net;

namespace DorriNo.StandaloneApp.Frontend
{
    [SingleInstance]
    class HttpServer : IDisposable
    {
        private readonly int maxThreads;
        private readonly IFileSystem fileSystem;
        private readonly ISettings settings;
        private readonly HttpListener listener;
        private readonly Thread listenerThread;
        private readonly ManualResetEvent stop;
        /// <summary>
        /// Set by the handler that frees the last busy slot; Stop resets it and waits on it while
        /// handlers are still running.
        /// </summary>
        private readonly ManualResetEvent idle;
        /// <summary>
        /// Counts free handler slots: it starts at maxThreads, and each ListenerCallback holds one
        /// slot for its whole run.
        /// </summary>
        private readonly Semaphore busy;
        /// <summary>
        /// Relative to WebRoot; this file is sent in place of any requested file that is missing or
        /// lies outside the root.
        /// </summary>
        private readonly string indexFile = @"Application\Views\Index.html";
        private ILog log;

        public HttpServer(IFileSystem fileSystem, ISettings settings, int maxThreads = 5)
        {
            this.maxThreads = maxThreads;
            this.fileSystem = fileSystem;
            this.settings = settings;
            stop = new ManualResetEvent(false);
            idle = new ManualResetEvent(false);
            busy = new Semaphore(maxThreads, maxThreads);
            listener = new HttpListener();
            listenerThread = new Thread(HandleRequests);
            log = LogManager.GetLogger(GetType());
        }

        public bool Start(int port)
        {
            // Without the web root no file can be served, so startup is refused with an error
            // dialog.
            if (!fileSystem.Directory.Exists(settings.WebRoot))
            {
                MessageBox.Show(
                    Resources.Frontend_directory_does_not_exist + " " +
                    Resources.Verify_that_the_application_is_correctly_installed_and_try_again,
                    string.Format(Resources.Could_not_start_X, "Lab Dashboard Suite"), MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }

            try
            {
                listener.Prefixes.Add($"http://localhost:{port}/");
                listener.Start();
                listenerThread.Start();
            }
            catch (HttpListenerException)
            {
                // Thrown when the prefix cannot be registered or the listener cannot start, for
                // example when another process holds the port.
                MessageBox.Show(
                    string.Format(Resources.Check_that_no_other_application_is_listening_on_X, port),
                    string.Format(Resources.Could_not_start_X, "Lab Dashboard Suite"), MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            Stop();
        }

        public void Stop()
        {
            // Setting stop first ends the wait in HandleRequests and makes callbacks that complete
            // later drop their request.
            stop.Set();
            if (listenerThread.IsAlive)
                listenerThread.Join();

            // Tests whether any handler holds a slot: take one slot, and Release returns the count
            // from before the release. With maxThreads 5 and two handlers running, the count is 3,
            // drops to 2, and Release returns 2; since 1 + 2 is not 5, Stop waits for idle. With
            // no handlers running, 1 + 4 = 5 and the wait is skipped.
            idle.Reset();
            busy.WaitOne();
            if (maxThreads != 1 + busy.Release())
                idle.WaitOne();

            listener.Stop();
        }

        private void HandleRequests()
        {
            while (listener.IsListening)
            {
                // Only one accept is pending at a time; the next one is posted after the current
                // request reaches ListenerCallback.
                var context = listener.BeginGetContext(ListenerCallback, null);

                // Index 0 is the stop event, so a stop ends the loop even while an accept is still
                // pending.
                if (0 == WaitHandle.WaitAny(new WaitHandle[] { stop, context.AsyncWaitHandle }))
                    return;
            }
        }

        private void ListenerCallback(IAsyncResult ar)
        {
            // Blocks while maxThreads callbacks are already serving requests.
            busy.WaitOne();
            try
            {
                HttpListenerContext context;
                try
                {
                    context = listener.EndGetContext(ar);
                }
                catch (HttpListenerException)
                {
                    return;
                }

                // A request accepted after Stop has begun is left without a response, so shutdown
                // is not held up.
                if (stop.WaitOne(0, false))
                    return;

                context.Response.SendChunked = true;
                var path = context.Request.Url.AbsolutePath;;
                // "/css/app.css" becomes "css\app.css". "/" becomes an empty string, which
                // resolves to the root directory itself; File.Exists rejects a directory, so the
                // index file is sent.
                path = path.Substring(1);
                path = path.Replace("/", "\\");
                var filePath = Path.Combine(settings.WebRoot, path);
                // The root gets exactly one trailing separator, so a sibling folder whose name
                // only starts with the root's name fails the prefix test. Paths that use ".." or a
                // rooted segment, which Path.Combine returns unchanged, resolve outside the root
                // and are replaced by the index file.
                var rootPath = Path.GetFullPath(settings.WebRoot).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(filePath).StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                    filePath = Path.Combine(settings.WebRoot, indexFile);

                if (!fileSystem.File.Exists(filePath))
                {
                    log.Info("File " + filePath + " not found, sending " + indexFile);
                    filePath = Path.Combine(settings.WebRoot, indexFile);
                }
                else
                {
                    log.Info("Sending " + filePath);
                }

                string mimeType = GetMimeMapping(filePath);
                context.Response.ContentType = mimeType;
                var bytes = fileSystem.File.ReadAllBytes(filePath);
                context.Response.ContentLength64 = bytes.LongLength;
                try
                {
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    log.Error("Error sending file " + filePath + ":", e);
                    // Abort drops the connection, and the return skips Flush and Close; the
                    // finally block still frees the slot.
                    context.Response.Abort();
                    return;
                }

                context.Response.OutputStream.Flush();
                context.Response.Close();
            }
            finally
            {
                // Only the handler that frees the last busy slot sees 1 + the previous count equal
                // maxThreads, so only it signals idle.
                if (maxThreads == 1 + busy.Release())
                    idle.Set();
            }
        }

        private string GetMimeMapping(string file)
        {
            // Lower-casing lets ".SVG" hit the explicit case; every other extension is looked up
            // in System.Web's MimeMapping.
            var extension = Path.GetExtension(file.ToLower());
            switch (extension)
            {
                case ".svg":
                    return "image/svg+xml";
                default:
                    return MimeMapping.GetMimeMapping(file);
            }
        }
    }
}
