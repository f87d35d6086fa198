/*
 * One named configuration value within a realm, together with the time it was last updated.
 */
using System;

namespace ConfigurationService.Dto
{
    public class Property
    {
        public string Realm { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public DateTime Updated { get; set; }
    }
}
