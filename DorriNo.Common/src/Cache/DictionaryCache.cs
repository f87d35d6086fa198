/*
 * In-process cache keeping entries in a concurrent dictionary, each with an optional absolute
 * expiry. With a positive maxSize a linked list records keys in insertion order, and adding into a
 * full cache first evicts the oldest key; reads do not reorder the list. Expired entries are
 * dropped lazily, when Get finds them. Writes and removals take syncLock so dictionary and list
 * change together, and because the lock is reentrant the nested InternalRemove calls do not block.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DorriNo.Common.Autofac;

namespace DorriNo.Common.Cache
{
    [SingleInstance]
    public class DictionaryCache : CacheBase
    {
        /// <summary>
        /// Expiery null means the entry never expires; Node is the key's place in queue, or null
        /// when there is no maximum.
        /// </summary>
        internal class Item
        {
            internal object Value;
            internal DateTime? Expiery;
            internal LinkedListNode<string> Node;
        }

        private readonly IDictionary<string, Item> dictionary;
        private readonly LinkedList<string> queue;
        private readonly int maxSize;
        /// <summary>
        /// True only when maxSize is positive; zero or negative means unbounded.
        /// </summary>
        public bool HasMax => queue != null;

        public DictionaryCache(int maxSize=0) : this(null, maxSize)
        { }

        readonly object syncLock = new object();

        public DictionaryCache(TimeSpan? defaultTimeSpan, int maxSize) : base(defaultTimeSpan)
        {
            this.maxSize = maxSize;
            dictionary = new ConcurrentDictionary<string, Item>();
            if(maxSize>0)
                queue = new LinkedList<string>();
        }

        public override void Add(string key, object value, TimeSpan? validityTime)
        {
            lock (syncLock)
            {
                Item existing;
                // Removing an existing key first moves a re-added key to the back of the eviction
                // order and keeps it from being counted twice.
                if (dictionary.TryGetValue(key, out existing))
                    InternalRemove(key, existing);

                // Eviction runs before the insert: with maxSize 2 and a, b stored, adding c
                // removes a, leaving b and c.
                if (HasMax && dictionary.Count >= maxSize)
                {
                    InternalRemove(queue.First.Value);
                }

                dictionary[key] = new Item
                {
                    Value = value, 
                    Expiery = validityTime == null?(DateTime?)null:DateTime.Now + validityTime.Value,
                    Node = HasMax? queue.AddLast(key):null
                };
            }
        }

        public override void Add(IEnumerable<KeyValuePair<string, object>> keyValuePairs, TimeSpan? validityTime)
        {
            foreach (var pair in keyValuePairs)
            {
                Add(pair.Key, pair.Value, validityTime);
            }
        }

        public override object Get(string key)
        {
            Item item = null;
            object result = null;
            if (dictionary.TryGetValue(key, out item))
            {
                // An expired item is removed here and reported as missing (null).
                if (item.Expiery != null && item.Expiery < DateTime.Now)
                {
                    InternalRemove(key);
                }
                else
                {
                    result = item.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// A missing key gives default(T); a stored value of another type makes the cast throw.
        /// </summary>
        public override T Get<T>(string key) => (T)(Get(key) ?? default(T));

        public override IDictionary<string, object> Get(IEnumerable<string> keys)
        {
            return Get<object>(keys);
        }

        public override IDictionary<string, T> Get<T>(IEnumerable<string> keys)
        {
            var value = new Dictionary<string, T>();
            foreach (var key in keys)
            {
                var val = Get<T>(key);
                // Null values are left out; for a value type T this check always passes, so
                // missing keys appear with default(T).
                if(val!=null)
                    value[key] = val;
            }

            return value;
        }

        public override void Remove(string key)
        {
            InternalRemove(key);
        }

        public override bool ContainsKey(string key) => Get(key) != null;

        private void InternalRemove(string key)
        {
            lock (syncLock)
            {
                Item item = null;
                if (dictionary.TryGetValue(key, out item))
                {
                    InternalRemove(key, item);
                }
            }
        }

        private void InternalRemove(string key, Item item)
        {
            lock (syncLock)
            {
                if(HasMax)
                    queue.Remove(item.Node);
                dictionary.Remove(key);
            }
        }
        private void RemoveExpired()
        {
            // Keys on a concurrent dictionary is a snapshot, so removing entries while looping is
            // allowed.
            foreach (var key in dictionary.Keys)
            {
                Item item = null;
                if (dictionary.TryGetValue(key, out item))
                {
                    if(item.Expiery!=null && item.Expiery<DateTime.Now)
                        InternalRemove(key, item);
                }
            }
        }
    }
}
