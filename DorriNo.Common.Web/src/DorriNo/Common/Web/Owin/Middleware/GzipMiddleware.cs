/*
 * OWIN middleware that gzip-compresses response bodies for HTTP/1.1 clients whose Accept-Encoding
 * mentions gzip. It replaces the response body with a BufferingStream that holds small output in
 * memory and switches to a GZipStream once output reaches 4096 bytes. After the pipeline finishes,
 * it flushes that stream to complete the compressed data and restores the original body. Because
 * Invoke is fully overridden, PathMatch and the BeforeNext/AfterNext hooks are not used.
 */
namespace DorriNo.Common.Web.Owin.Middleware {

	using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Microsoft.Owin;

    public class GzipMiddleware : DorriNoOwinMiddleware
    {
        public GzipMiddleware(Microsoft.Owin.OwinMiddleware next) : base(next)
        { }

        public override async Task Invoke(IOwinContext context)
        {
            var previous = context.Response.Body;
            
            string[] encodings;

            if (context.Request.Headers.TryGetValue("Accept-Encoding", out encodings))
            {
                if (encodings.Any(e => e.Contains("gzip")) && context.Request.Protocol.Equals("HTTP/1.1", StringComparison.OrdinalIgnoreCase))
                {
                    // The headers are set before any output exists, so every eligible response is
                    // compressed, however short.
                    context.Response.Headers["Content-Encoding"] = "gzip";
                    context.Response.Headers["Transfer-Encoding"] = "chunked";
                    context.Response.Body = new BufferingStream(context, previous);
                }
            }

            try
            {
                await Next.Invoke(context);

                if (context.Response.Body is BufferingStream)
                {
                    await context.Response.Body.FlushAsync();
                }
            }
            finally
            {
                // Putting the original body back lets middleware further out work with the real
                // response stream.
                context.Response.Body = previous;
            }
        }

        sealed class BufferingStream : MemoryStream
        {
            readonly IOwinContext context;            

            Stream stream;

            internal BufferingStream(IOwinContext context, Stream stream)
            {
                this.context = context;
                this.stream = stream;     
            }

            public override async Task FlushAsync(CancellationToken cancellationToken)
            {
                // If output never reached the threshold, the buffered bytes are compressed into
                // the original body in one pass and the buffer is emptied. Otherwise, disposing
                // the GZipStream writes its trailing data, while leaveOpen keeps the original body
                // open.
                if (stream is GZipStream == false)
                {
                    Seek(0, System.IO.SeekOrigin.Begin);
                    using (var gzip = new GZipStream(this.stream, CompressionLevel.Optimal, leaveOpen: true))
                    {
                        await CopyToAsync(gzip, 8192, cancellationToken);
                    }
                    SetLength(0);
                }
                else
                {
                    stream.Dispose();
                }
            }
            
            public override async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                if (stream is GZipStream)
                {
                    await stream.WriteAsync(buffer, offset, count, context.Request.CallCancelled);
                }
                else if (count + Length < 4096)
                {
                    await base.WriteAsync(buffer, offset, count, cancellationToken);
                }
                else
                {
                    await base.WriteAsync(buffer, offset, count, cancellationToken);

					stream = new GZipStream(this.stream, CompressionLevel.Optimal, leaveOpen: true);

                    Seek(0, SeekOrigin.Begin);

                    await CopyToAsync(this.stream, 8192, context.Request.CallCancelled);
                }
            }
        }
    }
}
