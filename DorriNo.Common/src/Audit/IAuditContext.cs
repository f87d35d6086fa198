/*
 * Contract for moving an audit EntryDto between HTTP messages: the Process overloads read it from
 * headers, and the Populate overloads write it out.
 */
using AuditLogService.Dto;
using System.Collections.Generic;
using System.Net.Http;

namespace DorriNo.Common.Audit
{
    public interface IAuditContext
    {
        EntryDto Entry { get; set; }
        void Process(HttpResponseMessage ret);
        void Process(IDictionary<string, string[]> headers);
        void Populate(HttpRequestMessage request);
        void Populate(IDictionary<string, string[]> headers);
    }
}
