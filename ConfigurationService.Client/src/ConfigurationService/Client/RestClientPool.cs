/*
 * Hands out RestClient instances for one address, creating new ones up to maxSize and then
 * blocking callers until one is returned. A queue holds idle clients, and an auto-reset event
 * wakes one waiter per signal. A caller that takes a client while others remain queued sets the
 * event again, so the next waiter also proceeds.
 */
using System.Collections.Generic;
using RestSharp;

namespace ConfigurationService.Client {
    public class RestClientPool {

        readonly int maxSize;
        /// <summary>
        /// Counts clients created, not clients idle, and is never decreased.
        /// </summary>
        int currentSize;
        private readonly string serviceUrl;
        private int timeout;
        private readonly Queue<RestClient> pool;
        private readonly System.Threading.AutoResetEvent poolReleasedEvent;

        public RestClientPool(int maxSize, string serviceUrl, int timeout) {
            this.serviceUrl = serviceUrl;
            this.maxSize = maxSize;
            this.timeout = timeout;
            this.currentSize = 0;
            pool = new Queue<RestClient>();
            poolReleasedEvent = new System.Threading.AutoResetEvent(false);
        }

        public RestClient GetFromPool() {
            RestClient client = null;
            // With maxSize 0 and an empty queue, no client is created, and the caller waits until
            // some client is returned.
            do {
                lock (this) {
                    if (pool.Count == 0) {
                        if (currentSize < maxSize) {
                            client = new RestClient(serviceUrl);
                            client.Timeout = timeout;
                            currentSize++;
                        }
                    } else {
                        client = pool.Dequeue();
                        if (pool.Count > 0) {
                            poolReleasedEvent.Set();
                        }
                    }
                }
                if (client == null) {
                    poolReleasedEvent.WaitOne();
                }
            } while (client == null);

            return client;
        }

        public void ReturnToPool(RestClient item) {
            lock (this) {
                pool.Enqueue(item);
                poolReleasedEvent.Set();
            }
        }
    }
}
