/*
 * Carries an uploaded image capture: raw image bytes, user comments and name-value metadata items
 * read from XML. Typed getters look up an item by name and parse its text. Each getter
 * distinguishes a missing item, which gives null, from an item with a null or empty value, which
 * gives the supplied default. A present value is parsed, and a malformed one makes the parser
 * throw.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using DorriNo.Common.Types;

namespace ThreatSpectGateway.Dto
{
    public class ItemNameValuePairV1Dto
    {
        public string ItemValue { get; set; }
        public string ItemName { get; set; }
    }

    /// <summary>
    /// XmlSerializer requires the XML root element to be DorriNoExportData.
    /// </summary>
    [XmlRoot("DorriNoExportData")]
    public class ImageCaptureV1Dto
    {
        [XmlArrayItem("ExportMetaDataItem")]
        // Must be public to allow XML Serialization
        // ReSharper disable once MemberCanBePrivate.Global
        public ItemNameValuePairV1Dto[] ExportMetaDataItems { get; set; }

        /// <summary>
        /// Returns false with a null value when no item has that name.
        /// </summary>
        private bool TryGetItemValue(string itemName, out string itemValue)
        {
            var item = Lookup(itemName);

            if (item == null)
            {
                itemValue = null;
                return false;
            }

            itemValue = item.ItemValue;
            return true;
        }

        /// <summary>
        /// Returns object so that one path can yield null for a missing item. For example, GetInt
        /// gives null if the item is absent, 0 for an empty value and 42 for "42".
        /// </summary>
        private object Get<T>(string itemName, T defaultValue,Func<string,T> parseFunc)
        {
            if (!TryGetItemValue(itemName, out var itemValue))
            {
                return null;
            }

            return string.IsNullOrEmpty(itemValue) ? defaultValue : parseFunc(itemValue);
        }

        private T? GetNullable<T>(string itemName, T defaultValue, Func<string, T> parseFunc) where T : struct
        {
            // Unboxing either the boxed struct or null into T? works for both cases.
            return (T?) Get(itemName, defaultValue, parseFunc);
        }

        private T GetObject<T>(string itemName, T defaultValue, Func<string, T> parseFunc) where T : class 
        {
            return (T) Get(itemName, defaultValue, parseFunc);
        }

        private ItemNameValuePairV1Dto Lookup(string itemName)
        {
            // Names are matched case-sensitively, and the first item wins on duplicates.
            // ExportMetaDataItems must not be null here.
            return ExportMetaDataItems.FirstOrDefault(o => o.ItemName == itemName);
        }

        public double? GetDouble(string itemName, double defaultValue = 0)
        {
           // Invariant culture makes "1.5" parse as 1.5 whatever the server culture is. int.Parse
           // and DateTime.Parse use the current culture instead.
           return GetNullable(itemName, defaultValue, itemValue => double.Parse(itemValue, System.Globalization.CultureInfo.InvariantCulture));
        }

        public int? GetInt(string itemName, int defaultValue = 0)
        {
            return GetNullable(itemName, defaultValue, int.Parse);
        }

        public DateTime? GetDateTime(string itemName)
        {
            return GetNullable(itemName, DateTime.MinValue, DateTime.Parse);
        }

        public Distance GetDistance(string itemName, Distance.EUnit unit)
        {
            return GetObject(itemName, new Distance(0), o=>Scalar<Distance, Distance.EUnit>.FromString(o, unit));
        }

        public Current GetCurrent(string itemName, Current.EUnit unit)
        {
            return GetObject(itemName, new Current(0), o => Scalar<Current, Current.EUnit>.FromString(o, unit));
        }

        public Potential GetPotential(string itemName, Potential.EUnit unit)
        {
            return GetObject(itemName, new Potential(0), o => Scalar<Potential, Potential.EUnit>.FromString(o, unit));
        }

        public TimeSpan? GetTimeSpan(string itemName)
        {
            // An empty value yields TimeSpan.MaxValue rather than zero.
            return GetNullable(itemName, TimeSpan.MaxValue, TimeSpan.Parse);
        }

        public TimeSpan? GetTimeSpanFromSeconds(string itemName)
        {
            var seconds = GetDouble(itemName);

            // An empty value gives 0 seconds, which is TimeSpan.Zero; "90" gives 1 minute 30
            // seconds.
            return !seconds.HasValue ? (TimeSpan?)null : TimeSpan.FromSeconds(seconds.Value);
        }

        public string GetString(string itemName, string defaultValue = "")
        {
            // A missing item gives null; an empty value gives defaultValue, which is an empty
            // string unless the caller overrides it.
            return TryGetItemValue(itemName, out var itemValue) ?
                string.IsNullOrEmpty(itemValue) ? defaultValue : itemValue :
                null;
        }

        public string UserComments { get; set; }

        public byte[] ImageData { get; set; }
    }
}
