/*
 * Declares how callers read properties: single lookups by realm and name or by descriptor, and
 * whole-realm reads, each with a task-returning twin, plus cache invalidation.
 */
using System.Collections.Generic;
using ConfigurationService.Dto;
using System.Threading.Tasks;

namespace ConfigurationService.Client {
    public interface IPropertiesApi {
        Property GetProperty(string realm, string name, bool cache = false);
        Task<Property> GetPropertyAsync(string realm, string name, bool cache = false);

        Property GetProperty(PropertyDescriptor descriptor);

        Task<Property> GetPropertyAsync(PropertyDescriptor descriptor);


        IEnumerable<Property> GetProperties(string realm, bool cache = false);

        Task<IEnumerable<Property>> GetPropertiesAsync(string realm, bool cache = false);



        Task InvalidateCache();
    }
}
