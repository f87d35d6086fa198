using RestEase;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace DorriNo.Common.Client
{
    /// <summary>
    /// Implementation of RequestBodySerializer for RestEase
    /// This class provides custom serialization for each supported mediatype
    /// </summary>
    class BodySerializer : RequestBodySerializer
    {
        private readonly string _requestMediaType;

        /// <summary>
        /// This one media type chooses the formatter and sets the Content-Type header for every
        /// request body.
        /// </summary>
        public BodySerializer(string requestMediaType)
        {
            _requestMediaType = requestMediaType;
        }

        // HttpContent can only be used once, just create a new one every time
        public override HttpContent SerializeBody<T>(T body, RequestBodySerializerInfo info)
        {
            // The whole body is buffered in memory. ToArray copies it, so the stream does not need
            // to outlive this call.
            var outputStream = new MemoryStream();

            Serializer.GetFormatter(_requestMediaType)
                .WriteToStreamAsync(typeof(T), body, outputStream, null, null)
                .GetAwaiter()
                .GetResult();

            var content = new ByteArrayContent(outputStream.ToArray())
            {
                Headers = { ContentType = new MediaTypeHeaderValue(_requestMediaType) }
            };

            return content;
        }
    }
}
