/*
 * Builds RestEase clients for interface T whose HttpClient sends every request through a private
 * handler. The handler adds an Authorization header, lets the audit context populate each request,
 * and passes successful responses back after audit processing. Failed responses are rethrown as
 * HttpResponseException carrying either an HttpError built from the body's ModelState or a
 * DefaultMessageResponseDto. The public GetClient overloads either resolve the user and audit
 * contexts from Autofac or pass none, then share one private builder.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using Autofac;
using Autofac.Core;
using DorriNo.Common.Audit;
using DorriNo.Common.Cipher;
using DorriNo.Common.Token;
using DorriNo.Common.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestEase;

namespace DorriNo.Common.Client
{
    public class RestHttpClient
    {
        private class TokenHttpClientHandler : HttpClientHandler
        {
            private readonly IUserContext _userContext;
            private readonly IAuditContext _auditContext;
            private readonly bool _createCipherTokens;

            public TokenHttpClientHandler(IUserContext userContext, IAuditContext auditContext, 
                bool createCipherTokens)
            {
                _userContext = userContext;
                _auditContext = auditContext;
                _createCipherTokens = createCipherTokens;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, 
                CancellationToken cancellationToken)
            {
                // Setup the authorization token header...
                var token = _userContext?.Token;

                // A user token takes precedence; a null, empty or whitespace token falls through
                // to the optional cipher token.
                if (!string.IsNullOrWhiteSpace(token))
                {
                    // HttpRequestHeader.Authorization.ToString() yields the enum name
                    // "Authorization", which is used as the header name.
                    request.Headers.Add(HttpRequestHeader.Authorization.ToString(), "Bearer " + token);
                }
                else
                {
                    if (_createCipherTokens)
                    {
                        string cToken = new CipherToken(null, null, null).GenerateTokenString(true);

                        request.Headers.Add(HttpRequestHeader.Authorization.ToString(), "Cipher " + cToken);
                    }
                }

                // Populate runs before the request is sent, so it also runs for requests that
                // fail; Process at the end runs only for successful responses.
                _auditContext?.Populate(request);

                var ret = await base.SendAsync(request, cancellationToken);

                if (!ret.IsSuccessStatusCode)
                {
                    var msgString = await ret.Content.ReadAsStringAsync();

                    var msg = "";

                    JObject modelState = null;

                    // An empty body leaves msg as "" and modelState as null, so the caller gets a
                    // DefaultMessageResponseDto with an empty message.
                    if (msgString.Length > 0)
                    {
                        JObject jsonMsg;
                        try
                        {
                            jsonMsg = JObject.Parse(msgString);
                        }
                        catch (JsonReaderException)
                        {
                            // Not a JSON object (an HTML error page, plain text): the text is the message.
                            jsonMsg = new JObject { ["Message"] = msgString };
                        }

                        // "Message" is tried first, then "message"; for example, {"message":"x"}
                        // yields "x", and a body with neither key leaves msg null.
                        msg = jsonMsg["Message"]?.ToString();

                        if (string.IsNullOrWhiteSpace(msg))
                        {
                            msg = jsonMsg["message"]?.ToString();
                        }

                        // ModelState is used only when it is a JSON object; any other shape is
                        // ignored and the plain message path is taken.
                        modelState = jsonMsg["ModelState"] as JObject;
                    }

                    if (modelState != null)
                    {
                        var errorMsgs = GetModelStateErrors(modelState);

                        var httpError = new HttpError(errorMsgs, true);

                        // The rebuilt response keeps the original status code, so callers can
                        // still branch on it.
                        throw new HttpResponseException(new HttpResponseMessage(ret.StatusCode)
                        {
                            Content = new ObjectContent<HttpError>(httpError, new JsonMediaTypeFormatter())
                        });
                    }

                    var errorResponse = new DefaultMessageResponseDto(msg);

                    throw new HttpResponseException(new HttpResponseMessage(ret.StatusCode)
                    {
                        Content = new ObjectContent<DefaultMessageResponseDto>(errorResponse, new JsonMediaTypeFormatter())
                    });
                }

                _auditContext?.Process(ret);

                return ret;
            }
        }

        /// <summary>
        /// With null parameters, cipher tokens stay off; otherwise a bool TypedParameter in the
        /// list sets the flag.
        /// </summary>
        public static T GetClient<T>(IComponentContext componentContext, string serviceUrl, string mediaType, IEnumerable<Parameter> parameters = null)
        {
            var userContext = componentContext.Resolve<IUserContext>();

            var auditContext = componentContext.Resolve<IAuditContext>();

            bool createCipherTokens = false;

            if (parameters != null)
            {
                createCipherTokens = parameters.TypedAs(false);
            }

            return GetClient<T>(serviceUrl, mediaType, userContext, auditContext, createCipherTokens);
        }

        public static T GetClient<T>(string serviceUrl, string mediaType, bool createCipherTokens)
        {
            return GetClient<T>(serviceUrl, mediaType, null, null, createCipherTokens);
        }

        private static T GetClient<T>(string serviceUrl, string mediaType, IUserContext userContext, IAuditContext auditContext, bool createCipherTokens)
        {
            // Every call creates a new handler and HttpClient, and gzip responses are decompressed
            // before deserialization.
            var httpClient = new HttpClient(new TokenHttpClientHandler(userContext, auditContext, createCipherTokens)
            {
                AutomaticDecompression = DecompressionMethods.GZip
            });

            // new Uri throws on a null or relative URL, so serviceUrl must be absolute.
            httpClient.BaseAddress = new Uri(serviceUrl);

            // Responses are decoded according to their own Content-Type, while request bodies are
            // always written in the configured mediaType.
            var client = new RestClient(httpClient)
            {
                ResponseDeserializer = new Serializer(),
                RequestBodySerializer = new BodySerializer(mediaType)
            }.For<T>();

            return client;
        }

        private static ModelStateDictionary GetModelStateErrors(JObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            var errorMsgs = new ModelStateDictionary();

            foreach (var item in obj)
            {
                // Only the first element of each entry is kept; for example,
                // {"Name":["Required","Too long"]} adds the single error "Required" under the key
                // "Name".
                errorMsgs.AddModelError(item.Key, item.Value.First.ToString());
            }

            return errorMsgs;
        }
    }
}
