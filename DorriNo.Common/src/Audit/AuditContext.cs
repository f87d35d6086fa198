/*
 * Carries an audit log entry from one HTTP hop to the next within a request. Process reads the
 * "x-AuditLogEntry" header from a response or a header dictionary and deserializes its JSON into
 * Entry. Populate writes Entry back as JSON into an outgoing request or header dictionary. Entry
 * is the state both sides share, so it must be set by Process or by assignment before Populate has
 * anything to send.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using DorriNo.Common.Autofac;
using Newtonsoft.Json;
using AuditLogService.Dto;

namespace DorriNo.Common.Audit
{
    [InstancePerRequest]
    class AuditContext : IAuditContext
    {
        public const string Header = "x-AuditLogEntry";

        public EntryDto Entry { get; set; }

        public void Process(HttpResponseMessage ret)
        {
            if (!ret.Headers.TryGetValues(Header, out var headerValues))
            {
                return;
            }

            ProcessImpl(headerValues);
        }

        public void Process(IDictionary<string, string[]> headers)
        {
            if (!headers.TryGetValue(Header, out var headerValues))
            {
                return;
            }

            ProcessImpl(headerValues);
        }

        private void ProcessImpl(IEnumerable<string> serializedEntryDtos)
        {
            // Only the first header value is read. A missing, empty or whitespace value keeps any
            // earlier Entry rather than clearing it.
            var serializedEntryDto = serializedEntryDtos.FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(serializedEntryDto))
            {
                Entry = JsonConvert.DeserializeObject<EntryDto>(serializedEntryDto);
            }
        }

        public void Populate(HttpRequestMessage request)
        {
            if (Entry != null)
            {
                request.Headers.Add(Header, JsonConvert.SerializeObject(Entry));
            }
        }

        public void Populate(IDictionary<string, string[]> headers)
        {
            if (Entry != null)
            {
                headers.Add(Header, new[] { JsonConvert.SerializeObject(Entry) });
            }
        }
    }
}
