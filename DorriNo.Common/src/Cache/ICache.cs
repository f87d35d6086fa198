/*
 * Contract for a cache keyed by string, with single and batch adds, an optional validity time on
 * adds, typed and untyped lookups of one or many keys, removal and a presence check.
 */
using System;
using System.Collections.Generic;

namespace DorriNo.Common.Cache
{
    public interface ICache
    {
        void Add(string key, object value);
        void Add(string key, object value, TimeSpan? validityTime);
        void Add(IEnumerable<KeyValuePair<string, object>> keyValuePairs);
        void Add(IEnumerable<KeyValuePair<string, object>> keyValuePairs, TimeSpan? validityTime);
        object Get(string key);
        T Get<T>(string key);
        IDictionary<string, object> Get(IEnumerable<string> keys);
        IDictionary<string, T> Get<T>(IEnumerable<string> keys);
        void Remove(string key);
        bool ContainsKey(string key);
    }
}
