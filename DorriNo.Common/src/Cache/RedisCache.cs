/*
 * Cache backed by a Redis server through StackExchange.Redis: one ConnectionMultiplexer opened in
 * the constructor is shared, and each call takes a database handle from it. Strings are stored as
 * they are and other values as JSON, so reads try JSON first and fall back to the raw string.
 * Expiry is handed to Redis as the key's time-to-live.
 */
using System;
using log4net;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace DorriNo.Common.Cache
{
    /// <summary>
    /// implements ICache by StackExchange.Redis
    /// </summary>
    public class RedisCache : CacheBase
    {
        private ILog log;
        private IDatabase Cache => connectionMultiplexer.GetDatabase();
        private readonly string connectionString;
        private readonly ConnectionMultiplexer connectionMultiplexer;
        public RedisCache(ILog log, string connectionString)
        {
            this.log = log;
            this.connectionString = connectionString;
            // Connect is synchronous, so constructing a RedisCache does network work.
            connectionMultiplexer = ConnectionMultiplexer.Connect(connectionString);
        }

        public override void Add(string key, object value, TimeSpan? validityTime)
        {
            var str = value as string ?? JsonConvert.SerializeObject(value);
            if(validityTime.HasValue)
                Cache.StringSetAsync(key, str, validityTime, When.Always);
            else Cache.StringSetAsync(key, str);
        }

        public override void Add(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object>> keyValuePairs, System.TimeSpan? validityTime)
        {
            // The batch queues the sets and sends them together when Execute runs.
            var batch = Cache.CreateBatch();
            foreach (var pair in keyValuePairs)
            {
                var str = pair.Value as string ?? JsonConvert.SerializeObject(pair.Value);
                if(validityTime.HasValue)
                    batch.StringSetAsync(pair.Key, str, validityTime, When.Always);
                else 
                    batch.StringSetAsync(pair.Key, str);
            }
            batch.Execute();
        }

        public override object Get(string key)
        {
            // The RedisValue converts to a null string when the key does not exist.
            string jsonString = Cache.StringGet(key);
            if (jsonString == null)
                return null;
            try
            {
                // Non-generic deserialization gives Json.NET tokens or primitives: a stored object
                // comes back as a JObject, and a stored string "42" comes back as the number 42.
                return JsonConvert.DeserializeObject(jsonString);
            }
            catch (JsonReaderException)
            {
                // Plain text such as hello is not valid JSON and is returned unchanged.
                return jsonString;
            }
        }

        public override T Get<T>(string key)
        {
            string jsonString = Cache.StringGet(key);
            if (jsonString == null)
                return default(T);
            // For string T the raw value is returned unparsed, matching how Add stores strings.
            return typeof(T) == typeof(string) ? (T)(object)jsonString : JsonConvert.DeserializeObject<T>(jsonString);
        }

        public override System.Collections.Generic.IDictionary<string, object> Get(System.Collections.Generic.IEnumerable<string> keys)
        {
            var result = new System.Collections.Generic.Dictionary<string, object>();
            foreach (var key in keys)
            {
                // Missing keys stay in the result with a null value.
                result[key] = Get(key);
            }

            return result;
        }
        public override System.Collections.Generic.IDictionary<string, T> Get<T>(System.Collections.Generic.IEnumerable<string> keys)
        {
            var result = new System.Collections.Generic.Dictionary<string, T>();
            foreach (var key in keys)
            {
                result[key] = Get<T>(key);
            }

            return result;
        }

        public override void Remove(string key)
        {
            Cache.KeyDelete(key);
        }
        public override bool ContainsKey(string key) => Cache.KeyExists(key);
    }
}
