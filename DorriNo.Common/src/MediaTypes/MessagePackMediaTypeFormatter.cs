using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using MessagePack;
using MessagePack.Resolvers;

namespace DorriNo.Common.MediaTypes
{
    /// <summary>
    /// application/x-msgpack bodies. Plain classes are (de)serialized by their public members,
    /// keyed by member name, so they need no MessagePack attributes.
    /// </summary>
    public class MessagePackMediaTypeFormatter : MediaTypeFormatter
    {
        /// <summary>
        /// Contractless: objects are maps keyed by member name, so renaming a public member changes
        /// the wire format.
        /// </summary>
        private static readonly MessagePackSerializerOptions Options = ContractlessStandardResolver.Options;

        public MessagePackMediaTypeFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/x-msgpack"));
        }

        /// <summary>
        /// Every type is accepted. Only the supported media type decides when this formatter is
        /// used.
        /// </summary>
        public override bool CanReadType(Type type) => true;

        public override bool CanWriteType(Type type) => true;

        public override Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
        {
            // AsTask adapts the ValueTask to the Task the base signature requires.
            return MessagePackSerializer.DeserializeAsync(type, readStream, Options).AsTask();
        }

        public override Task WriteToStreamAsync(Type type, object value, Stream writeStream, HttpContent content, TransportContext transportContext)
        {
            return MessagePackSerializer.SerializeAsync(type, writeStream, value, Options);
        }
    }
}
