/*
 * Fetches configuration properties from a REST service, trying a primary address with a short
 * timeout first and falling back to a second address. Callers get a lightweight PropertiesApiImpl
 * from NewPropertiesApi, which forwards each call to private methods on the shared client, so the
 * property cache and realm set persist across all wrappers. Single lookups are keyed as
 * name@realm, and whole-realm fetches fill the same cache on a background task. Failures surface
 * as null, except on the descriptor path, which substitutes the descriptor's default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ConfigurationService.Dto;
using log4net;
using RestSharp;

namespace ConfigurationService.Client {
    public class ConfigurationServiceClient {
        private const int DefaultTimeOut = 1000;
        /// <summary>
        /// Timeout in milliseconds for the primary client; the fallback client gets no timeout
        /// here.
        /// </summary>
        private const int DefaultPrimaryTimeOut = 256;

        public string ServiceUrl { get; set; }

        public string MediaType { get; set; } = "application/json";
        public string PrimaryServiceUrl { get; set; }


        /// <summary>
        /// Locking propertyCache guards both this dictionary and realmCache.
        /// </summary>
        private readonly Dictionary<string, Property> propertyCache = new Dictionary<string, Property>();
        /// <summary>
        /// Realms marked as loaded; a marked realm is not fetched in bulk again until the caches
        /// are fully cleared.
        /// </summary>
        private readonly HashSet<string> realmCache = new HashSet<string>();

        public ConfigurationServiceClient(string serviceUrl,string primaryServiceUrl, int poolSize = 0) {
            ServiceUrl = serviceUrl;
            PrimaryServiceUrl = primaryServiceUrl;
        }


        /// <summary>
        /// Each call returns a new wrapper, but all wrappers share this client's caches.
        /// </summary>
        public IPropertiesApi NewPropertiesApi() {
            return new PropertiesApiImpl(this);
        }

        internal class PropertiesApiImpl : IPropertiesApi {
     
            readonly ConfigurationServiceClient client;

            internal PropertiesApiImpl(ConfigurationServiceClient client) {
                this.client = client;
            }

            /// <summary>
            /// The async variants run the same synchronous lookup on a task started by
            /// Task.Factory.StartNew.
            /// </summary>
            public Task<Property> GetPropertyAsync(string realm, string name, bool cache = false) {
                return Task<Property>.Factory.StartNew(() => client.InternalGetProperty(realm, name, cache));
            }

            public  Property GetProperty(string realm, string name, bool cache = false) {
                return  client.InternalGetProperty(realm, name, cache);
            }

            public Property GetProperty(PropertyDescriptor descriptor) {

                return client.InternalGetProperty(descriptor);
            }
            public Task<Property> GetPropertyAsync(PropertyDescriptor descriptor) {
                return Task<Property>.Factory.StartNew(() => client.InternalGetProperty(descriptor));
            }



            public IEnumerable<Property> GetProperties(string realm, bool cache = false) {
                return client.InternalGetProperties(realm, cache);
            }

            public Task<IEnumerable<Property>> GetPropertiesAsync(string realm, bool cache = false) {
                return Task<IEnumerable<Property>>.Factory.StartNew(() => client.InternalGetProperties(realm, cache));
            }


            public Task InvalidateCache() {
                return Task.Factory.StartNew(() => client.InternalInvalidateCache());
            }
        }


 

        /// <summary>
        /// Serves from cache only when cache is true and the key exists; otherwise it asks the
        /// primary, and after an exception or a non-Completed status it asks the fallback address
        /// once.
        /// </summary>
        Property InternalGetProperty(string realm, string name, bool cache = false) {
            Property p = null;


            var cacheKey = PropertyExtensions.ToCacheKey(realm, name);
            lock (propertyCache) {
                if (cache && propertyCache.ContainsKey(cacheKey)) {
                     p = propertyCache[cacheKey];
                }
            }
            if (p == null) {
                var restClient = GetPrimaryClient();
                try {
                    IRestResponse<Property> response = null;

                    var first = true;
                    try {
                        response = InternalGetProperty(restClient, realm, name);
                    } catch (Exception) {
                        first = false;
                    }

                    // first is false only when the primary call threw, leaving response null, so
                    // the short-circuit keeps it from being dereferenced.
                    if (!first || response.ResponseStatus != ResponseStatus.Completed) {
                        restClient = GetClient();
                        response = InternalGetProperty(restClient, realm, name);
                    }
                    // An exception from the fallback call lands in the outer catch and leaves p
                    // null.
                    p = response.Data;
                    if (p != null) {
                        if (cache) {
                            lock (propertyCache) {
                                // The key is rebuilt from the returned realm and name, so it
                                // matches the lookup key only when the service echoes them back
                                // unchanged.
                                propertyCache[p.ToCacheKey()] = p;
                            }
                        }
                    }
                } catch (Exception) {

                }

            }
            return p;
        }
        IRestResponse<Property> InternalGetProperty(RestClient client, string realm, string name) {
           

            var request = new RestRequest("properties/{realm}/{name}");
            request.AddUrlSegment("realm", realm);
            request.AddUrlSegment("name", name);

            var response = client.Execute<Property>(request);


            return response;
        }

        /// <summary>
        /// Always caches and never returns null: a missing ClientPoolSize logs a warning and yields
        /// a Property with Value "8" stamped with the current time. That fallback is not cached, so
        /// the next call asks the service again.
        /// </summary>
        Property InternalGetProperty(PropertyDescriptor descriptor) {

            var property = InternalGetProperty(descriptor.Realm, descriptor.Name, true);

            if (property == null) {
                LogManager.GetLogger(GetType()).WarnFormat("Property {0} not found", descriptor.Name);
            }


            if (property == null) {
                property = new Property() { Realm = descriptor.Realm, Name = descriptor.Name, Value = descriptor.Default, Updated = DateTime.Now };
            }


            return property;
        }




        /// <summary>
        /// With cache true, the realm is marked before the fetch, so a later call for the same
        /// realm returns null at once, even while the first fetch runs or after it failed.
        /// </summary>
        IEnumerable<Property> InternalGetProperties(string realm, bool cache = false) {
            IEnumerable<Property> p = null;


            lock (propertyCache) {
                if (cache && realmCache.Contains(realm)) {

                    return p;
                }

                if (cache) { 
                    realmCache.Add(realm);
                }
            }


            var restClient = GetPrimaryClient();
            try {
                var response =  InternalGetProperties(restClient, realm);
                // Here the fallback is used only on a timed-out status; a primary exception goes
                // straight to the catch and returns null.
                if (response.ResponseStatus == ResponseStatus.TimedOut) {
                    restClient = GetClient();
                    response = InternalGetProperties(restClient, realm);
                }
                p = response.Data;
                if (cache && p != null) {

                    // The cache fill runs on a separate task, so the properties may not be cached
                    // yet when this method returns.
                    Task.Factory.StartNew(() => {
                        lock (propertyCache) {
                            foreach (var property in p) {
                                propertyCache[property.ToCacheKey()] = property;
                            }
                        }
                    });
                } 
            } catch (Exception) {

            }
            return p;
        }

        IRestResponse<List<Property>> InternalGetProperties(RestClient client, string realm) {
 

            var request = new RestRequest("properties/{realm}");

            request.AddUrlSegment("realm", realm);

            var response = client.Execute<List<Property>>(request);

            return response;
        }


        /// <summary>
        /// With no date, both caches are emptied; with a date, only properties whose Updated is
        /// earlier are dropped, and realm marks stay.
        /// </summary>
        void InternalInvalidateCache(DateTime? since = null) {
            if (since == null) {

                lock (propertyCache) {
                    propertyCache.Clear();
                    realmCache.Clear();
                }
                return;
            }

            lock (propertyCache) {
                // ToList copies the matches so that removing from the dictionary does not disturb
                // the enumeration.
                foreach (var pair in propertyCache.Where(kvp => kvp.Value.Updated < since).ToList()) {
                    propertyCache.Remove(pair.Key); 
                }
            }
        }

       

        /// <summary>
        /// A new RestClient is built on every call.
        /// </summary>
        RestClient GetClient() {

            return new RestClient(ServiceUrl);
        }
        RestClient GetPrimaryClient() {

            return new RestClient(PrimaryServiceUrl) { Timeout = DefaultPrimaryTimeOut };
        }
    }
}
