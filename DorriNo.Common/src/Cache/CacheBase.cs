/*
 * Base for cache implementations: the Add overloads without an expiry forward to the abstract ones
 * with DefaultTimeSpan, so a subclass implements only the explicit-expiry versions.
 */
using System;
using System.Collections.Generic;

namespace DorriNo.Common.Cache
{
    public abstract class CacheBase : ICache
    {
        /// <summary>
        /// Read at each Add call, so changing it affects only later entries; null passes no expiry
        /// on.
        /// </summary>
        public TimeSpan? DefaultTimeSpan { get; set; }
        protected CacheBase()
        {
        }
        protected CacheBase(TimeSpan? defaulTimeSpan)
        {
            DefaultTimeSpan = defaulTimeSpan;
        }
        public void Add(string key, object value)
        {
            Add(key, value, DefaultTimeSpan);
        }

        public void Add(IEnumerable<KeyValuePair<string, object>> keyValuePairs)
        {
            Add(keyValuePairs, DefaultTimeSpan);
        }

        public abstract void Add(string key, object value, TimeSpan? validityTime);
        public abstract void Add(IEnumerable<KeyValuePair<string, object>> keyValuePairs, TimeSpan? validityTime);
        public abstract object Get(string key);
        public abstract T Get<T>(string key);
        public abstract IDictionary<string, object> Get(IEnumerable<string> keys);
        public abstract IDictionary<string, T> Get<T>(IEnumerable<string> keys);
        public abstract void Remove(string key);
        public abstract bool ContainsKey(string key);
    }
}
