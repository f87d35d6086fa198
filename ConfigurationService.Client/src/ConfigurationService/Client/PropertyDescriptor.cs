/*
 * Pairs a property's realm and name with a default value that lookups fall back to; ToProperty
 * builds a Property from these three without setting Updated.
 */
using ConfigurationService.Dto;

namespace ConfigurationService.Client {
    public class PropertyDescriptor {
        public string Realm { get; set; }
        public string Name { get; set; }
        public string Default { get; set; }

        public PropertyDescriptor(string realm, string name, string defaultValue) {
            Realm = realm;
            Name = name;
            Default = defaultValue;
        }

        public Property ToProperty() {
            return new Property() {Name = Name, Realm = Realm, Value = Default};
        }
    }
}
