/*
 * Attribute form of the realm, name and default triple that a PropertyDescriptor holds.
 */
using System;

namespace ConfigurationService.Client {
    public class PropertyAttribute : Attribute {
        public string Realm { get; set; }
        public string Name { get; set; }
        public string Default { get; set; }
    }
}
