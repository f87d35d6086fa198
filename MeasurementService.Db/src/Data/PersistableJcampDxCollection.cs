/*
 * Persists a list of entries, each a list of text lines, as one string. Inside an entry the lines
 * are joined with CRLF, and "[EOF]" is the separator declared between entries.
 */
using System.Collections.Generic;
using DorriNo.Common.Db;

namespace MeasurementService.Db.Data
{
    public class PersistableJcampDxCollection : PersistableScalarCollection<List<string>>
    {
        private const string InnerSeparator = "\r\n";

        public PersistableJcampDxCollection() : base(null)
        { }

        public PersistableJcampDxCollection(IEnumerable<List<string>> items) : base(items)
        { }

        protected override string ValueSeparator => "[EOF]";

        protected override string[] ValueSeparators => new[] { "[EOF]" };

        protected override List<string> ConvertSingleValueToRuntime(string rawValue)
        {
            // StringSplitOptions.None keeps empty lines, so the entry ["a", "", "b"] becomes
            // "a\r\n\r\nb" and splits back into the same three lines.
            return new List<string>(rawValue.Split(new[] { InnerSeparator }, System.StringSplitOptions.None));
        }

        protected override string ConvertSingleValueToPersistable(List<string> value)
        {
            return string.Join(InnerSeparator, value);
        }
    }
}
