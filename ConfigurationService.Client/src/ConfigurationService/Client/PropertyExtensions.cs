/*
 * Builds the name@realm cache key and converts a property's string value to typed results with the
 * standard Parse methods, which use the current culture and throw on null or malformed text.
 */
using System;
using ConfigurationService.Dto;

namespace ConfigurationService.Client {
    public static class PropertyExtensions {
        /// <summary>
        /// The name comes first: realm Services and name UseTimer give UseTimer@Services.
        /// </summary>
        public static string ToCacheKey(string realm, string name) {
            return string.Format("{0}@{1}", name, realm);
        }

        public static string ToCacheKey(this Property p) {
            return ToCacheKey(p.Realm, p.Name);
        }
        public static string StringValue(this Property p) {
            return p.Value;
        }
        public static int IntValue(this Property p) {
            return Int32.Parse(p.Value);
        }
        public static long LongValue(this Property p) {
            return Int64.Parse(p.Value);
        }
        public static float FloatValue(this Property p) {
            return float.Parse(p.Value);
        }
        public static double DoubleValue(this Property p) {
            return Double.Parse(p.Value);
        }
        public static bool BoolValue(this Property p) {
            return Boolean.Parse(p.Value);
        }
    }
}
