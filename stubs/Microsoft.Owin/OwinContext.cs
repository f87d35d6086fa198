// Stand-in for Microsoft.Owin: middleware base class, request/response context and headers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Owin
{
    public abstract class OwinMiddleware
    {
        protected OwinMiddleware(OwinMiddleware next)
        {
            Next = next;
        }

        protected OwinMiddleware Next { get; set; }

        public abstract Task Invoke(IOwinContext context);
    }

    public struct PathString
    {
        /// <summary>
        /// Any string is accepted here, even one that does not start with a slash. Microsoft.Owin's
        /// PathString rejects such a value with ArgumentException.
        /// </summary>
        public PathString(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    /// <summary>
    /// Lacks the Authentication and TraceOutput members that Microsoft.Owin's IOwinContext has.
    /// </summary>
    public interface IOwinContext
    {
        IOwinRequest Request { get; }
        IOwinResponse Response { get; }
        IDictionary<string, object> Environment { get; }
        T Get<T>(string key);
        IOwinContext Set<T>(string key, T value);
    }

    public interface IOwinRequest
    {
        string Method { get; }
        PathString PathBase { get; set; }
        PathString Path { get; set; }
        Uri Uri { get; }
        string Protocol { get; }
        IHeaderDictionary Headers { get; }
        Stream Body { get; }
        string RemoteIpAddress { get; }
        CancellationToken CallCancelled { get; }
    }

    public interface IOwinResponse
    {
        int StatusCode { get; set; }
        IHeaderDictionary Headers { get; }
        Stream Body { get; set; }
        void Write(string text);
        void OnSendingHeaders(Action<object> callback, object state);
    }

    /// <summary>Header names are case-insensitive; the string indexer joins or sets one value.</summary>
    public interface IHeaderDictionary : IDictionary<string, string[]>
    {
        new string this[string key] { get; set; }
        void Append(string key, string value);
    }

    internal class HeaderDictionary : Dictionary<string, string[]>, IHeaderDictionary
    {
        public HeaderDictionary() : base(StringComparer.OrdinalIgnoreCase) { }

        public new string this[string key]
        {
            get { string[] values; return TryGetValue(key, out values) ? string.Join(",", values) : null; }
            set { base[key] = new[] { value }; }
        }

        public void Append(string key, string value)
        {
            string[] values;
            base[key] = TryGetValue(key, out values) ? values.Concat(new[] { value }).ToArray() : new[] { value };
        }
    }

    internal class OwinContext : IOwinContext
    {
        public OwinRequest Request { get; } = new OwinRequest();
        public OwinResponse Response { get; } = new OwinResponse();
        /// <summary>
        /// Kept apart from the request and response fields, so those never show up here under
        /// owin.* keys. In Microsoft.Owin's OwinContext, the Environment dictionary holds all of
        /// them.
        /// </summary>
        public IDictionary<string, object> Environment { get; } = new Dictionary<string, object>();
        IOwinRequest IOwinContext.Request => Request;
        IOwinResponse IOwinContext.Response => Response;

        public T Get<T>(string key)
        {
            object value;
            return Environment.TryGetValue(key, out value) ? (T)value : default(T);
        }

        public IOwinContext Set<T>(string key, T value)
        {
            Environment[key] = value;
            return this;
        }
    }

    internal class OwinRequest : IOwinRequest
    {
        public string Method { get; set; }
        public string Scheme { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public PathString PathBase { get; set; }
        public PathString Path { get; set; }
        public string QueryString { get; set; }
        public Uri Uri => new UriBuilder(Scheme, Host, Port, PathBase.Value + Path.Value) { Query = QueryString }.Uri;
        public string Protocol { get; set; }
        public IHeaderDictionary Headers { get; } = new HeaderDictionary();
        public Stream Body { get; set; }
        public string RemoteIpAddress { get; set; }
        public CancellationToken CallCancelled { get; set; }
    }

    internal class OwinResponse : IOwinResponse
    {
        private readonly List<Tuple<Action<object>, object>> sendingHeaders = new List<Tuple<Action<object>, object>>();

        public int StatusCode { get; set; } = 200;
        public IHeaderDictionary Headers { get; } = new HeaderDictionary();
        public Stream Body { get; set; }

        public void Write(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            Body.Write(bytes, 0, bytes.Length);
        }

        public void OnSendingHeaders(Action<object> callback, object state)
        {
            sendingHeaders.Add(Tuple.Create(callback, state));
        }

        /// <summary>Runs the callbacks once, right before the status and headers go out.</summary>
        internal void FireSendingHeaders()
        {
            foreach (var callback in sendingHeaders)
            {
                callback.Item1(callback.Item2);
            }
            sendingHeaders.Clear();
        }
    }
}
