using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MeasurementService
{
    /// <summary>
    /// Reads a byte[] parameter from a raw body (application/octet-stream, also inferred when the body has no content
    /// type), as the RestEase client sends IImageCaptureApi.AddImageCaptureFile's image; a JSON body (base64) still
    /// goes to the JSON formatter.
    /// </summary>
    public class ByteArrayMediaTypeFormatter : MediaTypeFormatter
    {
        public ByteArrayMediaTypeFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/octet-stream"));
        }

        public override bool CanReadType(Type type) => type == typeof(byte[]);

        public override bool CanWriteType(Type type) => false;

        public override async Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
        {
            using (var bytes = new MemoryStream())
            {
                await readStream.CopyToAsync(bytes);
                return bytes.ToArray();
            }
        }
    }
}
