/*
 * Web API formatter for application/octet-stream that sends a Stream result by copying it into the
 * response body. WriteToStreamAsync starts the copy through GetWriteTask, then either awaits it or
 * blocks on it depending on IsAsync.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace DorriNo.Common.Web.Formatter
{
    public class StreamMediaTypeFormatter : MediaTypeFormatter
    {
        private bool isAsync;

        public StreamMediaTypeFormatter()
            : this(false)
        {
            // empty
        }

        public StreamMediaTypeFormatter(bool isAsync)
        {
            this.SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/octet-stream"));
            this.IsAsync = isAsync;
        }

        public bool IsAsync
        {
            get { return this.isAsync; }

            set { this.isAsync = value; }
        }

        public override bool CanReadType(Type type)
        {
            // The type must match exactly, so a declared type of Stream is accepted but subclasses
            // such as MemoryStream are not.
            return type == _supportedType;
        }

        public override bool CanWriteType(Type type)
        {
            return type == _supportedType;
        }

        /// <summary>
        /// Copies in 10 KB chunks until ReadAsync returns 0, and disposes the source stream when
        /// the loop ends.
        /// </summary>
        private static async Task GetWriteTask(Stream outStream, Stream inStream) {
            using (inStream) {
                var data = new byte[10 * 1024];

                int read;

                while ((read = await inStream.ReadAsync(data, 0, data.Length)) > 0) {
                    await outStream.WriteAsync(data, 0, read);
                }
            }
        }

        public override async Task WriteToStreamAsync(
            Type type,
            object value,
            Stream writeStream,
            HttpContent content,
            TransportContext transportContext)
        {
            // A null result becomes an empty stream, so the response body gets no bytes.
            if (value == null)
            {
                value = new MemoryStream();
            }

            var task = GetWriteTask(writeStream, (Stream)value);

            // When IsAsync is false, the calling thread waits for the whole copy to finish.
            if (isAsync)
            {
                await task;
            }
            else
            {
                task.Wait();
            }
        }

        private static Type _supportedType = typeof(Stream);
    }
}
