/*
 * Chooses a Web API MediaTypeFormatter from a media type string and uses it to decode RestEase
 * responses. BodySerializer uses the same GetFormatter to encode request bodies. Deserialize
 * ignores the string content it is given, reads the response stream instead and blocks on each
 * async call.
 */
using DorriNo.Common.MediaTypes;
using RestEase;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace DorriNo.Common.Client
{
    /// <summary>
    /// Implementation of the ResponseDeserializer for RestEase
    /// This class provides custom Serialization for each supported mediatype
    /// </summary>
    class Serializer : ResponseDeserializer
    {
        public override T Deserialize<T>(string content, HttpResponseMessage response, ResponseDeserializerInfo info)
        {
            // MediaType carries no parameters, so "application/json; charset=utf-8" arrives here
            // as "application/json".
            var mediaType = response.Content.Headers.ContentType.MediaType;

            var stream = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult();

            return (T) GetFormatter(mediaType)
                .ReadFromStreamAsync(typeof(T), stream, response.Content, null)
                .GetAwaiter()
                .GetResult();
        }

        public static MediaTypeFormatter GetFormatter(string mediaType)
        {
            // The match is exact and case-sensitive; any other value, including null, falls to the
            // JSON formatter.
            switch (mediaType)
            {
                case "application/x-msgpack":
                    return new MessagePackMediaTypeFormatter();
                case "application/bson":
                    return new BsonMediaTypeFormatter();
                case "application/xml":
                    return new XmlMediaTypeFormatter();
                default:
                    // default json even if this is undefined
                    return new JsonMediaTypeFormatter();
            }
        }
    }
}
